/*
 * Component holding one public isActive flag, with no behaviour of its own.
 */
using UnityEngine;

public class Portrait : MonoBehaviour
{
    public bool isActive;
}
