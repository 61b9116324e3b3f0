/*
 * Orbits the camera around a target transform using mouse, button-axis and touch input. Input and
 * the public methods only change desired values: yaw and pitch in xDeg and yDeg, a pan offset, and
 * a zoom distance. Each LateUpdate clamps these and eases the camera toward them. Init, which
 * Start calls, must run before LateUpdate because it fetches the Camera component and ensures a
 * target exists. Pan, zoom and rotation speeds are interpolated linearly from the current distance
 * to the target across the zoom range. CameraPoint only stores a matching set of settings and has
 * no behaviour of its own.
 */
using UnityEngine;

public class CameraPoint : MonoBehaviour
{
	[Header("Rotation Settings")]
	public Vector2 rotationRangeMin = new Vector2(-80.0f,-360.0f);
	public Vector2 rotationRangeMax = new Vector2(80.0f,360.0f);
	public Vector3 rotationStartAngles = new Vector3(0.0f,0.0f,0.0f);
	public float rotationSpeedMaxDist = 20.0f;
	public float rotationSpeedMinDist = 20.0f;
	public float rotationSpeedYAxisScaler = 1.0f;

	[Header("Pan Settings")]
	public bool panEnabled = true;

	[Header("Zoom Settings")]
	public float zoomDistanceMin = 1.0f;
	public float zoomDistanceMax = 25.0f;
	public float zoomStartDistance = 10.0f;
	public float zoomSpeedMinDist = 8.0f;
	public float zoomSpeedMaxDist = 8.0f;
}

[ExecuteInEditMode]
public class OrbitCameraController : MonoBehaviour
{
	[Header("General Settings")]

	public float motionDampening = 8.0f;
	public Transform target;
	[Tooltip("Used to avoid clipping through meshes")]
	public bool checkForCollision;

	[Header("Rotation Settings")]
	public Vector2 rotationRangeMin = new Vector2(-80.0f,-360.0f);
	public Vector2 rotationRangeMax = new Vector2(80.0f,360.0f);
	/// <summary>
	/// The x component is the start pitch and the y component is the start yaw; Init shifts
	/// negative components up by 360.
	/// </summary>
	public Vector3 rotationStartAngles = new Vector3(0.0f,0.0f,0.0f);
	/// <summary>
	/// These two speeds are the end points of a linear interpolation over the distance to the
	/// target, from zoomDistanceMin to zoomDistanceMax.
	/// </summary>
	public float rotationSpeedMaxDist = 20.0f;
	public float rotationSpeedMinDist = 20.0f;
	public float rotationSpeedYAxisScaler = 1.0f;
	[Tooltip("The input tolerance before rotation interaction is enabled")]
	public float rotationThreshold = 8.0f;

	[Header("Zoom Settings")]
	public float zoomDistanceMin = 1.0f;
	public float zoomDistanceMax = 25.0f;
	public float zoomStartDistance = 10.0f;
	public float zoomSpeedMinDist = 8.0f;
	public float zoomSpeedMaxDist = 8.0f;

	[Header("Pan Settings")]
	public bool panEnabled = true;
	public float panSpeedMinDist = 10.0f;
	public float PanSpeedMaxDist = 10.0f;

	[Header("Input Settings")]
	[Tooltip("Used to check if UI elements are hit")]
	public Camera UICamera;
	[Tooltip("Exclude layers on UI camera to stop interaction on them")]
	public LayerMask interactionStopLayersUICamera;
	[Tooltip("Exclude layers to stop interaction on them")]
	public LayerMask interactionStopLayers;
	/// <summary>
	/// When true, holding the left button rotates from raw per-frame mouse position deltas instead
	/// of the "Rotate" button and mouse axes.
	/// </summary>
	public bool touchMonitorInput = true;
	public bool mobileTouchInput = true;

	//Internal use
	private float xDeg = 0.0f;
	private float yDeg = 0.0f;
	private float currentDistance;
	private float desiredDistance;

	/// <summary>
	/// LateUpdate overwrites rotateSpeed each frame while interaction is enabled; panSpeed and
	/// zoomSpeed are overwritten every frame.
	/// </summary>
	private float rotateSpeed = 200.0f;
	private float panSpeed = 100.0f;
	private float zoomSpeed = 100.0f;

	/// <summary>
	/// While true, the next mouse-drag frame sets mousePosPrev to the current position, so the
	/// first delta is zero and does not jump.
	/// </summary>
	private bool shouldResetPos = true;

	private Quaternion currentRotation;
	private Quaternion desiredRotation;
	private Quaternion rotation;
	private Vector3 position;

	private Vector2 mousePosPrev;
	private Vector2 mousePos;

	private bool resetInProgress = false;
	private float cameraTargetDistance;

	private bool interactionEnabled = true;
	/// <summary>
	/// True while no mouse button was held at the end of the previous frame; dragStartPosition is
	/// recorded only while it is true.
	/// </summary>
	private bool firstPress = true;

	private Vector3 dragStartPosition;
	private bool dragEnabled = false;

	private float desiredDistancePrediction;
	private float desiredDistanceMod;

	private bool cameraHasBeenManipulated = false;
	/// <summary>
	/// World-space pan offset added to the target position when the camera position is computed.
	/// </summary>
	private Vector3 targetOffset;
	private Vector2 prevDist = new Vector2(0,0);
	private Vector2 curDist = new Vector2(0,0);

	private Camera freeplayCamera;

	private bool isMobileBuild = true;
	private bool isEditor;
	void Awake()
	{
		isMobileBuild = Application.isMobilePlatform;
	}

	void Start()
	{
		Init();
	}

	/// <summary>
	/// Compares the desired values, not the eased ones, with the start settings; pan or zoom
	/// through PanAdd or IncrementZoom also sets the manipulation flag.
	/// </summary>
	public bool CameraHasMoved()
	{
		if(xDeg != rotationStartAngles.y 
		   || yDeg != rotationStartAngles.x 
		   || desiredDistance != zoomStartDistance
		   || cameraHasBeenManipulated)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Normalizes the start angles so that, for example, (-30, -90, 0) becomes (330, 270, 0). If no
	/// target is assigned, it creates an empty GameObject to orbit.
	/// </summary>
	public void Init()
	{
		freeplayCamera = GetComponent<Camera>();
		rotationStartAngles = FixNegativeRotation(rotationStartAngles);

		//If there is no target, create a temporary one
		if (!target)
		{
			GameObject go = new GameObject("OrbitCameraTarget"); 
			target = go.transform;
		}

		// Setting the rotation at once makes the first LateUpdate slerp start from the start
		// angles.
		transform.eulerAngles = new Vector3(rotationStartAngles.x,rotationStartAngles.y,0.0f);
		targetOffset = Vector3.zero;
		currentDistance = zoomStartDistance;
		desiredDistance = zoomStartDistance;

		position = transform.position;
		rotation = Quaternion.Euler(rotationStartAngles);
		xDeg = rotationStartAngles.y;
		yDeg = rotationStartAngles.x;

		//Mouse position at start of script
		mousePosPrev = new Vector2 ();
	}

	public void SetRotationSettings(Vector2 rotRangeMin, Vector2 rotRangeMax, Vector3 rotStartAng, float rotSpeedMaxDist, float rotSpeedMinDist, float rotSpeedYAxisScaler)
	{
		rotationRangeMin = rotRangeMin;
		rotationRangeMax = rotRangeMax;
		rotationStartAngles = rotStartAng;
		rotationSpeedMaxDist = rotSpeedMaxDist;
		rotationSpeedMinDist = rotSpeedMinDist;
		rotationSpeedYAxisScaler = rotSpeedYAxisScaler;

		rotation = Quaternion.Euler(rotationStartAngles);
		xDeg = rotationStartAngles.y;
		yDeg = rotationStartAngles.x;
	}

	/// <summary>
	/// Only stores the values; desiredDistance keeps its value until a reset, or until the clamp in
	/// LateUpdate changes it.
	/// </summary>
	public void SetZoomSettings(float zoomDistanceMinVal, float zoomDistanceMaxVal, float zoomStartDistanceVal, float zoomSpeedMinDistVal, float zoomSpeedMaxDistVal)
	{
		zoomDistanceMin = zoomDistanceMinVal;
		zoomDistanceMax = zoomDistanceMaxVal;
		zoomStartDistance = zoomStartDistanceVal;
		zoomSpeedMinDist = zoomSpeedMinDistVal;
		zoomSpeedMaxDist = zoomSpeedMaxDistVal;
	}

	/// <summary>
	/// Starts an eased return. LateUpdate lerps the pan offset back to zero while resetInProgress
	/// is set, and rotation and distance ease back through the normal dampening. Any pan, rotate or
	/// zoom input clears the flag.
	/// </summary>
	public void Reset()
	{
		resetInProgress = true;
		desiredDistance = zoomStartDistance;
		xDeg = rotationStartAngles.y;
		yDeg = rotationStartAngles.x;
		shouldResetPos = true;
		cameraHasBeenManipulated = false;
	}

	/// <summary>
	/// Snaps the offset and distance at once; rotation still eases, because LateUpdate slerps
	/// toward the desired angles.
	/// </summary>
	public void InstantReset()
	{
		targetOffset = Vector3.zero;
		desiredDistance = zoomStartDistance;
		currentDistance = zoomStartDistance;
		xDeg = rotationStartAngles.y;
		yDeg = rotationStartAngles.x;
		shouldResetPos = true;
		cameraHasBeenManipulated = false;
	}

	public float GetZoom()
	{
		return desiredDistance;
	}

	/// <summary>
	/// Not clamped here; LateUpdate clamps the value into the zoom range.
	/// </summary>
	public void SetZoom(float value)
	{
		desiredDistance = value;
	}

	/// <summary>
	/// Moves the offset along the camera's right and up axes, with the sign flipped. For example,
	/// direction (1,0) with panSpeed 10 and multiplier 4 moves the offset 40 units along -right.
	/// </summary>
	public void PanAdd(Vector2 direction, float multiplier)
	{
		if(panEnabled)
		{
			cameraHasBeenManipulated = true;

			resetInProgress = false;

			targetOffset += transform.right * -direction.x * panSpeed * multiplier;
			targetOffset += transform.up * -direction.y * panSpeed * multiplier;
		}
	}

	/// <summary>
	/// Each call changes each angle by at most 14 degrees. For example, direction.x 5, rotateSpeed
	/// 20 and multiplier 0.003 add 0.3 degrees of yaw.
	/// </summary>
	public void RotationAdd(Vector2 direction, float multiplier)
	{
		resetInProgress = false;

		xDeg += Mathf.Clamp(direction.x * rotateSpeed * multiplier,-14,14);
		yDeg -= Mathf.Clamp(direction.y * rotateSpeed * multiplier * rotationSpeedYAxisScaler,-14,14);
	}

	/// <summary>
	/// The value is centred on 0.5: above it zooms in, below it zooms out, and exactly 0.5 does
	/// nothing. The step scales with the current distance; for example, value 1, deltaTime 0.02,
	/// zoomSpeed 80 and distance 10 give 0.1·0.02·80·10·0.5 = 0.8.
	/// </summary>
	public void IncrementZoom(float value)
	{
		if(value != 0.5f)
		{
			resetInProgress = false;
			
			cameraHasBeenManipulated = true;

			if(value > 0.5f)
			{
				desiredDistance -= 0.1f * Time.deltaTime * zoomSpeed * Mathf.Abs(desiredDistance) * Mathf.Abs(value-0.5f);
			}
			else if(value < 0.5f)
			{
				desiredDistance += 0.1f * Time.deltaTime * zoomSpeed * Mathf.Abs(desiredDistance) * Mathf.Abs(value-0.5f);
			}
			
		}
	}

	void LateUpdate()
	{
		//Used to avoid clipping through meshes
		if(checkForCollision)
		{
			// With the collision check on, the distance is measured to the first collider along
			// the ray toward the target, or set to 0 when nothing is hit; the speeds below are
			// derived from it.
			Vector3 rayDirection = (target.transform.position - transform.position).normalized;
			RaycastHit hitForward;
			
			if(Physics.Raycast(transform.position, rayDirection, out hitForward))
			{
				cameraTargetDistance = hitForward.distance;
			}
			else
			{
				cameraTargetDistance = 0;
			}
		}
		else
		{
			cameraTargetDistance = Vector3.Distance(target.transform.position, gameObject.transform.position);
		}


		if(resetInProgress)
		{
			// Removes 20% of the remaining offset each frame. Vector3 == compares approximately,
			// so the reset ends once the offset is effectively zero.
			targetOffset = Vector3.Lerp(targetOffset, Vector3.zero,0.2f);
			target.rotation = Quaternion.Slerp(target.rotation, Quaternion.Euler(rotationStartAngles),0.2f);
			
			if(targetOffset == Vector3.zero)
			{
				resetInProgress = false;
			}

		}

		Ray rayUi = new Ray();
		Ray ray = new Ray();
		if(Input.touchCount >= 1)
		{
			if(UICamera)
			{
				rayUi = UICamera.ScreenPointToRay(Input.GetTouch(0).position);
			}
			ray = freeplayCamera.ScreenPointToRay(Input.GetTouch(0).position);

			// The press origin comes from the first touch when any touch exists, otherwise from
			// the mouse.
			if(firstPress)
			{
				dragStartPosition = Input.GetTouch(0).position;
			}
		}
		else
		{
			if(UICamera)
			{
				rayUi = UICamera.ScreenPointToRay(Input.mousePosition);
			}
			ray = freeplayCamera.ScreenPointToRay(Input.mousePosition);

			if(firstPress)
			{
				dragStartPosition = Input.mousePosition;
			}
		}

		RaycastHit hit;
		if(Physics.Raycast(rayUi, out hit, Mathf.Infinity))
		{
			// Stops interaction when the mask holds the hit object's layer. It only acts on the
			// first frame of a press.
			if(((1 << hit.transform.gameObject.layer) & interactionStopLayersUICamera.value) != 0
				&& firstPress)
			{
				interactionEnabled = false;
				shouldResetPos = true;
			}
		}

		// Applies the same first-frame stop rule as the UI ray, using the scene camera and its own
		// mask.
		if(Physics.Raycast(ray, out hit, Mathf.Infinity))
		{
			if(((1 << hit.transform.gameObject.layer) & interactionStopLayers.value) != 0
				&& firstPress)
			{
				interactionEnabled = false;
				shouldResetPos = true;
			}
		}

		Vector3 currentTouch;

		if(Input.touchCount >= 1)
		{
			currentTouch = Input.GetTouch(0).position;
		}
		else
		{
			currentTouch = Input.mousePosition;
		}

		// Once set, dragEnabled stays true until both mouse buttons are released.
		if(!dragEnabled)
		{
			dragEnabled = Vector3.Distance(dragStartPosition,currentTouch) > rotationThreshold ? true : false;
		}



		//Set panSpeed based on distance from target
		panSpeed = panSpeedMinDist + (cameraTargetDistance - zoomDistanceMin) * (PanSpeedMaxDist - panSpeedMinDist) / (zoomDistanceMax - zoomDistanceMin);
		// Set zoom speed based on distance from target
		zoomSpeed = (zoomSpeedMinDist+(cameraTargetDistance-zoomDistanceMin)*(zoomSpeedMaxDist-zoomSpeedMinDist)/(zoomDistanceMax-zoomDistanceMin)) * 10.0f;

		// The speeds are linear in the distance. For example, a minimum speed of 10, a maximum of
		// 34, a range of 1 to 25 and a distance of 13 give 10 + 12·24/24 = 22. Distances outside
		// the range extrapolate. Only the first matching input branch below runs each frame.
		if(interactionEnabled)
		{
			//Set rotation speed based on distance from target
			rotateSpeed = rotationSpeedMinDist + (cameraTargetDistance - zoomDistanceMin) * (rotationSpeedMaxDist - rotationSpeedMinDist) / (zoomDistanceMax - zoomDistanceMin);

			// On mobile builds, panning requires both the "Pan" and "Rotate" buttons held
			// together.
			if(Input.GetButton("Pan") && Input.GetButton("Rotate") && dragEnabled && isMobileBuild)
			{
				PanAdd(new Vector2(Input.GetAxis("Mouse X"),Input.GetAxis("Mouse Y")),0.1f);
			}
			else if(Input.GetButton("PanPC") && dragEnabled && !(isMobileBuild && !isEditor))
			{
				PanAdd(new Vector2(Input.GetAxis("Mouse X"),Input.GetAxis("Mouse Y")),4);
			}
			else if(mobileTouchInput && Input.touchCount == 3 && dragEnabled)
			{
				// A three-finger drag pans using the first touch's delta, rescaled to this frame's
				// duration.
				PanAdd(FixTouchDelta(Input.GetTouch(0)),0.14f);
			}
			else if(Input.GetAxis("Zoom") > 0)
			{
				resetInProgress = false;

				// The step is proportional to the current distance, so zooming feels uniform at
				// any range.
				desiredDistanceMod = 0.0001f * Time.deltaTime * zoomSpeed * Mathf.Abs(desiredDistance);

				desiredDistancePrediction = Mathf.Clamp(cameraTargetDistance - desiredDistanceMod,zoomDistanceMin,zoomDistanceMax);
				if(desiredDistancePrediction >= zoomDistanceMin)
				{
					desiredDistance -= desiredDistanceMod; 
				}
			}
			else if(Input.GetAxis("Zoom") < 0)
			{
				resetInProgress = false;

				desiredDistanceMod = 0.0001f * Time.deltaTime * zoomSpeed * Mathf.Abs(desiredDistance);

				desiredDistancePrediction = Mathf.Clamp(cameraTargetDistance - desiredDistanceMod,zoomDistanceMin,zoomDistanceMax);
				if(desiredDistancePrediction >= zoomDistanceMin)
				{
					desiredDistance += desiredDistanceMod;
				}
			}
			else if(mobileTouchInput && Input.touchCount == 2 && dragEnabled)
			{
				// The pinch compares the current finger separation with last frame's separation,
				// rebuilt from the delta positions. Spreading the fingers gives a positive
				// touchDelta and shortens the distance. The step is skipped if the unclamped
				// prediction would go below zoomDistanceMin.
				resetInProgress = false;

				//Touch zoom control
				curDist = Input.GetTouch(0).position - Input.GetTouch(1).position; //current distance between finger touches
				prevDist = (Input.GetTouch(0).position - FixTouchDelta(Input.GetTouch(0))) - ((Input.GetTouch(1).position- FixTouchDelta(Input.GetTouch(1)))); //difference in previous locations using delta positions
				float touchDelta = curDist.magnitude - prevDist.magnitude;

				desiredDistanceMod = touchDelta * Time.deltaTime * zoomSpeed * 0.0001f * Mathf.Abs(desiredDistance);
				desiredDistancePrediction = cameraTargetDistance - desiredDistanceMod;

				if(desiredDistancePrediction >= zoomDistanceMin)
				{
					desiredDistance -= desiredDistanceMod;
				}
			}
			else if(mobileTouchInput && Input.touchCount == 1 && dragEnabled) //rotation
			{
				RotationAdd(FixTouchDelta(Input.GetTouch(0)),0.003f);
			}
			else if(Input.GetButton("Rotate") && touchMonitorInput == false && dragEnabled)
			{
				RotationAdd(new Vector2(Input.GetAxis("Mouse X"),Input.GetAxis("Mouse Y")),0.25f);
			}
			else if(touchMonitorInput == true && Input.GetMouseButton(0) && dragEnabled)
			{
				// The pixel delta divided by deltaTime gives a speed. For example, 10 px in 0.02 s
				// is 500 px/s, and with rotateSpeed 20 that gives 500·20·0.000025 = 0.25 degrees
				// of yaw; the pitch change is then halved.
				resetInProgress = false;
				mousePos = Input.mousePosition;
				
				if(shouldResetPos)
				{
					mousePosPrev = mousePos;
				}

				if(interactionEnabled)
				{
					xDeg += Mathf.Clamp(((mousePos.x-mousePosPrev.x)/Time.deltaTime) * (rotateSpeed*0.000025f),-14,14);
					yDeg -= Mathf.Clamp(((mousePos.y-mousePosPrev.y)/Time.deltaTime) * (rotateSpeed*rotationSpeedYAxisScaler*0.000025f),-14,14)*0.5f;	

					shouldResetPos = false;
					mousePosPrev = mousePos;
				}
			}
		}

		// After every frame firstPress is cleared; releasing both buttons re-arms it, re-enables
		// interaction and clears the drag latch.
		firstPress = false;
		if(Input.GetMouseButton(0) == false && Input.GetMouseButton(1) == false)
		{
			interactionEnabled = true;
			firstPress = true;
			shouldResetPos = true;
			dragEnabled = false;
		}

		//Angle clamping
		yDeg = ClampAngle(yDeg, rotationRangeMin.x, rotationRangeMax.x);
		xDeg = ClampAngle(xDeg, rotationRangeMin.y, rotationRangeMax.y);

		// The interpolation factor is deltaTime times the dampening, for example 0.02·8 = 0.16 of
		// the remaining angle per frame.
		desiredRotation = Quaternion.Euler(yDeg, xDeg, 0);
		currentRotation = transform.rotation;
		rotation = Quaternion.Slerp(currentRotation, desiredRotation, Time.deltaTime * motionDampening);

		// The scroll wheel is applied even when interaction is disabled; positive scroll reduces
		// the distance.
		desiredDistanceMod = Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime * zoomSpeed * 0.3f * Mathf.Abs(desiredDistance);
		desiredDistancePrediction = Mathf.Clamp(cameraTargetDistance - desiredDistanceMod,zoomDistanceMin,zoomDistanceMax);

		if(desiredDistancePrediction >= zoomDistanceMin)
		{
			desiredDistance -= desiredDistanceMod;
		}

		transform.rotation = rotation;

		// With the collision check on, the lower bound is 0 instead of zoomDistanceMin.
		desiredDistance = Mathf.Clamp(desiredDistance, checkForCollision ? 0.0f : zoomDistanceMin, zoomDistanceMax);
		currentDistance = Mathf.Lerp(currentDistance, desiredDistance, Time.deltaTime * motionDampening);

		// The camera sits behind the offset target point along its own forward axis, so it keeps
		// looking at that point.
		position = target.position + targetOffset - (rotation * Vector3.forward * currentDistance);

		transform.position = position;
	}

	/// <summary>
	/// Wraps by 360 at most once, and only beyond ±360, then clamps; for example, 370 becomes 10
	/// before clamping.
	/// </summary>
	private static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360)
		{
			angle += 360;
		}
		if (angle > 360)
		{
			angle -= 360;
		}
		return Mathf.Clamp(angle, min, max);
	}

	/// <summary>
	/// Rescales a touch delta to this frame's duration. For example, a frame of 0.02 s, a touch
	/// deltaTime of 0.01 s and a delta of (4,0) give (8,0). A zero touch deltaTime falls back to a
	/// factor of 1.
	/// </summary>
	private static Vector2 FixTouchDelta(Touch aT)
	{
		float fix = Time.deltaTime / aT.deltaTime;
		if(float.IsNaN(fix) || float.IsInfinity(fix))
		{
			fix = 1;
		}
		return aT.deltaPosition * fix;
	}

	/// <summary>
	/// Adds 360 once to each negative component, so -400 becomes -40.
	/// </summary>
	private static Vector3 FixNegativeRotation(Vector3 rotation)
	{
		float xFix = rotation.x < 0 ? rotation.x + 360 : rotation.x;
		float yFix = rotation.y < 0 ? rotation.y + 360 : rotation.y;
		float zFix = rotation.z < 0 ? rotation.z + 360 : rotation.z;
		return new Vector3(xFix,yFix,zFix);
	}
}
