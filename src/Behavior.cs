/*
 * Empty class with only a parameterless constructor and no state.
 */
using UnityEngine;
using Enum;

public class Behavior
{
	public Behavior()
	{

	}
}
