/*
 * Sets the attached camera's orthographic size so the visible width stays 2 × orthoWidth world
 * units at any aspect ratio, scaled by zoom. It recomputes whenever the aspect changes, in edit
 * mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrthographicCameraController : MonoBehaviour
{

	private float resolution;
	private float fullSize;
	private float zoom;
	private float orthoWidth = 17.76846f;

	// Use this for initialization
	void Awake()
	{
		zoom = 1.0f;
		UpdateCamera();
	}

	void Update()
	{
		float tempResolution = (float)Screen.width / Screen.height;
		if (tempResolution != resolution)
			UpdateCamera();
	}

	void UpdateCamera()
	{
		resolution = (float)Screen.width / Screen.height;
		// Half-height for a fixed half-width, e.g. at 1920×1080: 17.76846 / 1920 × 1080 ≈ 9.995.
		fullSize = orthoWidth / Screen.width * Screen.height;
		GetComponent<Camera>().orthographicSize = fullSize * zoom;
	}

	public void Zoom(float zoom)
	{
		this.zoom = zoom;
		UpdateCamera();
	}
}
