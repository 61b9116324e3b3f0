/*
 * Each frame, measures how many screen pixels the UI camera maps viewportDistanceOffset world
 * units to, starting at the reference object. It then shrinks the listed cameras' viewports to the
 * remaining right-hand part of the screen.
 */
using UnityEngine;

public class ResizeFreeplayCam : MonoBehaviour
{
	public Camera uiCamera;
    public Camera[] viewportAdjustCameras;
	public float viewportDistanceOffset;
	public GameObject referenceObject;
	
	private RectTransform rectTransform;
	private float currentScreenWidth;

	void Update()
	{
		Vector2 screenPointZero = uiCamera.WorldToScreenPoint(referenceObject.transform.localPosition);
		Vector3 worldPointWidth = referenceObject.transform.localPosition;
		worldPointWidth.x += viewportDistanceOffset;
		Vector2 screenPointWIdth = uiCamera.WorldToScreenPoint(worldPointWidth);
		float widthDiff = Vector2.Distance(screenPointZero,screenPointWIdth);
		
		// For example, a screen width of 1000 and widthDiff 250 give 0.75, so each viewport starts
		// at x 0.25 and is 0.75 wide.
		currentScreenWidth = (Screen.width-widthDiff) / Screen.width;
		
		Rect cameraRect = new Rect(1-currentScreenWidth, 0, currentScreenWidth, 1);
		foreach (Camera cam in viewportAdjustCameras)
		{
			cam.rect = cameraRect;
		}
	}
}
