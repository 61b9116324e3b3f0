/*
 * Keeps one model in two poses, a freeplay pose and an AR pose, and swaps between them when
 * ARController changes state, caching the outgoing pose first. While AR is on, LateUpdate reads
 * either the mouse or the first touch and ignores presses over UI. Depending on PlacementMode, it
 * either places the model on a detected plane by raycast or spins it around a chosen axis. It then
 * writes the AR scale every frame. Events report plane counts, model visibility, the scale as a
 * fraction and placement mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using System.Collections.Generic;

namespace Bloc.ARFramework
{
    [RequireComponent(typeof(ARController))]
    [RequireComponent(typeof(ARCameraController))]
    public class ARModelController : MonoBehaviour
    {
        [Header("Transformations")]
        [SerializeField] private Space rotationSpace = Space.Global;
        [SerializeField] private Axis rotationAxis = Axis.Up;
        /// <summary>
        /// Degrees of rotation per pixel of horizontal drag. A 100-pixel drag at 0.1 turns the
        /// model by -10 degrees, since the movement is negated.
        /// </summary>
        [SerializeField] private float rotationSpeed = 0.1f;
        [Space(10)]
        [SerializeField] private Vector3 smallestScale = Vector3.one * 0.1f;
        [SerializeField] private Vector3 largestScale = Vector3.one;
        [SerializeField] private float scaleLerpSpeed = 5f;
        /// <summary>
        /// A first raycast hit farther than this is logged and ignored, and the model is not moved.
        /// </summary>
        [SerializeField] private float maxRaycastDistance = 5f;

        [Header("Model")]
        [SerializeField] private Transform modelRoot;
        /// <summary>
        /// Added to the hit position when placing. The hit's rotation is never applied.
        /// </summary>
        [SerializeField] private Vector3 modelOffset;

        [Header("Events")]
        [SerializeField] public ARPlaneCountChangedEvent OnPlaneCountChanged = new ARPlaneCountChangedEvent();
        [SerializeField] public ARModelVisibilityChangedEvent OnModelVisibilityChanged = new ARModelVisibilityChangedEvent();
        [SerializeField] public ARScaleChangedEvent OnModelScaleChanged = new ARScaleChangedEvent();
        [SerializeField] public ARPlacementModeChanged OnPlacementModeChanged = new ARPlacementModeChanged();

        [Header("AR Planes")]
        [SerializeField] private ARRaycastManager arRaycastManager;
        [SerializeField] private ARPlaneManager arPlaneManager;

        [Header("UI")]
        [SerializeField] private GameObject arLoadingScreen;

        /// <summary>
        /// The AR pose is restored on entering AR and saved on leaving. The freeplay fields below
        /// work the reverse way.
        /// </summary>
        private Vector3 arModelPosition = Vector3.zero;
        private Quaternion arModelRotation = Quaternion.identity;
        /// <summary>
        /// This field is serialized, but Awake overwrites it with smallestScale. LateUpdate then
        /// applies it each AR frame.
        /// </summary>
        [SerializeField] private Vector3 arModelScale = Vector3.zero;

        private Vector3 freeplayModelPosition = Vector3.zero;
        private Quaternion freeplayModelRotation = Quaternion.identity;
        private Vector3 freeplayModelScale = Vector3.zero;

        private ARController arController;
        private ARCameraController arCameraController;
        private bool placementMode;
        /// <summary>
        /// In this class it is only ever set to true, by a successful PlaceModel. After that,
        /// re-entering AR restores the model instead of asking for placement.
        /// </summary>
        private bool modelPlaced;
        /// <summary>
        /// Prevents the AR pose cache from being overwritten by the freeplay pose when the first
        /// state applied in Start is AR off.
        /// </summary>
        private bool hasEnteredAR;
        private bool isUnityEditor;
        private bool isARMode;
        /// <summary>
        /// Mouse drag endpoints. The last position is reset on button-down, so the first frame of a
        /// drag rotates by zero.
        /// </summary>
        private Vector2 mouseLastPosition;
        private Vector2 mouseCurrentPosition;

        public bool PlacementMode
        {
            get { return placementMode; }
            // Setting always re-applies plane visibility and fires the event, even when the value
            // is the same.
            set
            {
                placementMode = value;
                SetARPlaneVisibility(value);
                OnPlacementModeChanged.Invoke(value);
            }
        }

        public bool ModelPlaced
        {
            get { return modelPlaced; }
        }

        public void Toggle_ScaleIsLargeSize(bool large)
        {
            // Snaps to an end of the range and reports 1 or 0, the same fraction scale the slider
            // uses.
            arModelScale = large ? largestScale : smallestScale;
            OnModelScaleChanged.Invoke(large ? 1f : 0f);
        }

        public void Slider_ScaleIsLargeSize(float percentToLarge)
        {
            // Vector3.Lerp clamps the fraction to 0..1, but the event passes on the raw value.
            arModelScale = Vector3.Lerp(smallestScale, largestScale, percentToLarge);
            OnModelScaleChanged.Invoke(percentToLarge);
        }

        protected virtual void Awake()
        {
            TryGetComponent(out arController);
            TryGetComponent(out arCameraController);
            // Both poses start from the model's scene transform. The AR scale starts at the small
            // end and 0 is reported, so scale listeners begin in step.
            freeplayModelPosition = arModelPosition = modelRoot.position;
            freeplayModelRotation = arModelRotation = modelRoot.rotation;
            freeplayModelScale = modelRoot.localScale;
            arModelScale = smallestScale;
            OnModelScaleChanged.Invoke(0f);
        }

        protected virtual void Start()
        {
            arController.OnARStateChanged.AddListener(ARController_OnARStateChanged);
            arPlaneManager.planesChanged += ArPlaneManager_PlanesChanged;
            // Applies the current AR state once after subscribing, so pose and visibility match
            // before the first change.
            ARController_OnARStateChanged(arController.IsAR);
        }

        private void OnEnable()
        {
            // Runs after Awake has fetched arCameraController, and shows or hides the plane
            // prefab's layer on the AR cameras according to the current PlacementMode.
            arCameraController.SetLayerVisibility(arPlaneManager.planePrefab.layer, PlacementMode);
        }

        protected virtual void OnDestroy()
        {
            arController.OnARStateChanged.RemoveListener(ARController_OnARStateChanged);
            arPlaneManager.planesChanged -= ArPlaneManager_PlanesChanged;
        }

        protected virtual void OnValidate()
        {
            // Fills in empty manager fields from the scene when values change in the editor.
            if (!arRaycastManager)
            {
                arRaycastManager = FindObjectOfType<ARRaycastManager>();
            }

            if (!arPlaneManager)
            {
                arPlaneManager = FindObjectOfType<ARPlaneManager>();
            }
        }

        protected virtual void OnApplicationPause(bool pauseStatus)
        {
            
        }

        protected virtual void LateUpdate()
        {
            if (arController.IsAR)
            {
                // touchValid excludes presses over UI elements and, on touch input, a touch in its
                // Ended phase.
                bool touchValid = false;

                bool singleTouched = false;
                // The mouse path is taken only when isUnityEditor is true. Otherwise only the
                // first touch is read.
                if (isUnityEditor)
                {
                    if (Input.GetMouseButton(0))
                    {
                        singleTouched = true;
                        touchValid = !EventSystem.current.IsPointerOverGameObject();
                    }

                    if (Input.GetMouseButtonDown(0))
                    {
                        mouseLastPosition = Input.mousePosition;
                    }
                }
                else if (Input.touchCount > 0)
                {
                    singleTouched = true;
                    var mainTouch = Input.GetTouch(0);

                    // Tests both the default pointer and this touch's own finger id against the
                    // UI.
                    touchValid = !EventSystem.current.IsPointerOverGameObject()
                        && !EventSystem.current.IsPointerOverGameObject(mainTouch.fingerId)
                        && mainTouch.phase != TouchPhase.Ended;
                }


                if (singleTouched && touchValid)
                {
                    if (PlacementMode)
                    {
                        PlaceModel();
                    }
                    else
                    {
                        RotateModel();
                    }
                }

                // Written every AR frame, so any other change to localScale lasts only until this
                // line.
                modelRoot.transform.localScale = arModelScale;
            }
        }

        private void PlaceModel()
        {
            if (!TryGetTouchPosition(out var touchPosition))
            {
                return;
            }

            var hits = new List<ARRaycastHit>();
            // Hits are limited to the inside of detected plane boundaries, and only the first hit
            // is checked against the distance limit.
            if (arRaycastManager.Raycast(touchPosition, hits, TrackableType.PlaneWithinPolygon))
            {
                if (hits[0].distance <= maxRaycastDistance)
                {
                    SetModelVisibility(true);
                    var hitPose = hits[0].pose;
                    // Only the position is set, so the model keeps its current rotation. For
                    // example, a hit at (1, 0, 2) with an offset of (0, 0.1, 0) places it at (1,
                    // 0.1, 2).
                    modelRoot.transform.position = new Vector3(hitPose.position.x + modelOffset.x, hitPose.position.y + modelOffset.y, hitPose.position.z + modelOffset.z);
                    modelPlaced = true;
                }
                else
                {
                    Debug.Log($"maxRaycastDistance reached: Hit distance: {hits[0].distance} | Max distance: {maxRaycastDistance}");
                }
            }
            else
            {
                Debug.Log("PlaceModel Hit Failed");
            }
        }

        private void SetModelVisibility(bool visible)
        {
            // Deactivating modelRoot hides the whole model. ARHintController uses the event to
            // drop the placement hint once the model is visible.
            modelRoot.gameObject.SetActive(visible);
            OnModelVisibilityChanged.Invoke(visible);
        }

        private bool TryGetTouchPosition(out Vector2 touchPosition)
        {
            // Only the first touch counts. With no touches the method returns false and PlaceModel
            // does nothing.
            if (Input.touchCount > 0)
            {
                touchPosition = Input.GetTouch(0).position;
                return true;
            }
            touchPosition = default;
            return false;
        }

        private void RotateModel()
        {
            float xMovement;
            if (isUnityEditor)
            {
                mouseCurrentPosition = Input.mousePosition;
                // Only horizontal movement is used. The mouse delta is measured since the previous
                // frame, and the touch delta comes from Unity.
                xMovement = (mouseCurrentPosition - mouseLastPosition).x;
                mouseLastPosition = mouseCurrentPosition;
            }
            else
            {
                xMovement = Input.GetTouch(0).deltaPosition.x;
            }

            var rotationAxisVector = Vector3.zero;
            // Local space uses the model's current axes, which move as the model rotates. Global
            // space uses fixed world axes.
            switch (rotationSpace)
            {
                case Space.Local:
                    switch (rotationAxis)
                    {
                        case Axis.Forward:
                            rotationAxisVector = modelRoot.transform.forward;
                            break;
                        case Axis.Right:
                            rotationAxisVector = modelRoot.transform.right;
                            break;
                        case Axis.Up:
                            rotationAxisVector = modelRoot.transform.up;
                            break;
                    }
                    break;
                case Space.Global:
                    switch (rotationAxis)
                    {
                        case Axis.Forward:
                            rotationAxisVector = Vector3.forward;
                            break;
                        case Axis.Right:
                            rotationAxisVector = Vector3.right;
                            break;
                        case Axis.Up:
                            rotationAxisVector = Vector3.up;
                            break;
                    }
                    break;
            }
            modelRoot.transform.Rotate(rotationAxisVector, -xMovement * rotationSpeed);
        }

        private void SetModelSimulatedTransformValuesToCached()
        {
            modelRoot.transform.position = freeplayModelPosition;
            modelRoot.transform.rotation = freeplayModelRotation;
            modelRoot.transform.localScale = freeplayModelScale;
        }

        private void SetModelARTransformValuesToCached()
        {
            modelRoot.transform.position = arModelPosition;
            modelRoot.transform.rotation = arModelRotation;
            // Restores the full AR pose, including arModelScale.
            modelRoot.transform.localScale = arModelScale;
        }

        private void SetARPlaneVisibility(bool visible)
        {
            Debug.Log($"<color=cyan>SetARPlaneVisibility {visible}</color>");
            // Existing plane objects are found by the prefab's tag and get their mesh visualizer
            // toggled. Planes created afterwards keep their own visualizer state but still follow
            // the camera layer mask set below.
            var planeObjects = GameObject.FindGameObjectsWithTag(arPlaneManager.planePrefab.tag);
            foreach (var planeObject in planeObjects)
            {
                planeObject.GetComponent<ARPlaneMeshVisualizer>().enabled = visible;
            }
            arCameraController.SetLayerVisibility(arPlaneManager.planePrefab.layer, visible);
        }

        #region AR Events
        /// <summary>
        /// Entering AR with no placed model hides the model and turns placement mode on. The
        /// freeplay pose is then saved and the AR pose restored with the model hidden. If a model
        /// was placed, a loading screen shows for one second before the model reappears. Leaving AR
        /// saves the AR position and rotation, reports the scale fraction, and shows the model in
        /// its freeplay pose.
        /// </summary>
        private void ARController_OnARStateChanged(bool isAR)
        {
            Debug.LogFormat($"<color=green>ARController_OnARStateChanged isAR: {isAR} | model placed: {modelPlaced}</color>");
            
            isARMode = isAR;

            if (isAR)
            {
                if (!modelPlaced)
                {
                    SetModelVisibility(false);
                    PlacementMode = true;
                }

                freeplayModelPosition = modelRoot.transform.position;
                freeplayModelRotation = modelRoot.transform.rotation;
                freeplayModelScale = modelRoot.transform.localScale;
                SetModelVisibility(false);

                SetModelARTransformValuesToCached();

                hasEnteredAR = true;
                if (modelPlaced)
                {
                    arLoadingScreen.SetActive(true);
                    // Invoke finds the method by its name string, so renaming
                    // EnableModelAfterADelay would stop this call from reaching it.
                    Invoke("EnableModelAfterADelay", isUnityEditor ? 1f : 1f);
                }
            }
            else
            {
                if (hasEnteredAR)
                {
                    arModelPosition = modelRoot.transform.position;
                    arModelRotation = modelRoot.transform.rotation;
                    // Scale is kept in arModelScale itself, and only the fraction is re-reported
                    // so scale UI can resync.
                    OnModelScaleChanged.Invoke(Vector3InverseLerp(smallestScale, largestScale, arModelScale));
                }

                SetModelVisibility(true);

                SetModelSimulatedTransformValuesToCached();
            }
        }

        private void EnableModelAfterADelay()
        {
            arLoadingScreen.SetActive(false);

            // AR may have been turned off during the delay. In that case the leaving path has
            // already shown the model in freeplay and nothing changes here.
            if (isARMode)
            {
                SetModelVisibility(modelPlaced);
            }
        }

        private void ArPlaneManager_PlanesChanged(ARPlanesChangedEventArgs obj)
        {
            // Reports the size of this event's updated list, not a running total of tracked
            // planes.
            OnPlaneCountChanged.Invoke(obj.updated.Count);
        }

        /// <summary>
        /// Projects value onto the line from a to b and returns the fraction along it, unclamped.
        /// For a = (0.1, 0.1, 0.1), b = (1, 1, 1) and value = (0.55, 0.55, 0.55): 1.215 / 2.43 =
        /// 0.5. If a equals b, the divisor is zero.
        /// </summary>
        private static float Vector3InverseLerp(Vector3 a, Vector3 b, Vector3 value)
        {
            Vector3 AB = b - a;
            Vector3 AV = value - a;
            return Vector3.Dot(AV, AB) / Vector3.Dot(AB, AB);
        }
        #endregion
    }

    /// <summary>
    /// Concrete non-generic UnityEvent subclasses, so the events can be serialized and wired up in
    /// the inspector.
    /// </summary>
    [System.Serializable]
    public class ARPlaneCountChangedEvent : UnityEngine.Events.UnityEvent<int> { }

    [System.Serializable]
    public class ARModelVisibilityChangedEvent : UnityEngine.Events.UnityEvent<bool> { }

    [System.Serializable]
    public class ARScaleChangedEvent : UnityEngine.Events.UnityEvent<float> { }

    [System.Serializable]
    public class ARPlacementModeChanged : UnityEngine.Events.UnityEvent<bool> { }

    /// <summary>
    /// Inside this namespace, this enum takes precedence over UnityEngine.Space.
    /// </summary>
    public enum Space
    {
        Local,
        Global
    }

    public enum Axis
    {
        Forward,
        Right,
        Up
    }
}
