/*
 * At start, replaces the camera's aspect with targetRatio, but only when the aspect lies strictly
 * between 0.486 and 0.487.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
	public float targetRatio = 0.5625f;
	
	void Start ()
	{
		Camera camera = this.GetComponent<Camera>();
		
		if (camera.aspect > 0.486 && camera.aspect < 0.487)
		{
			camera.aspect = targetRatio;
		}
	}
}
