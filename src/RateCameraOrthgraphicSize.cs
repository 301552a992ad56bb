/*
 * Keeps the camera's starting orthographic size and, when the screen is narrower than a given
 * width-to-height ratio, enlarges it so that width still fits.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class RateCameraOrthgraphicSize : MonoBehaviour {
	private float	orthgraphicSize;

	void Awake()
	{
		orthgraphicSize = camera.orthographicSize;
	}

	public void UpdateResolution(float widthRate, float heightRate)
	{
		float rate = widthRate / heightRate;
		
		if(camera.aspect >= rate) return;
		
		// For example, size 5 with rate 1.5 on aspect 1.0 becomes 5 * 1.5 / 1.0 = 7.5.
		camera.orthographicSize = orthgraphicSize * rate / camera.aspect;
	}
}
