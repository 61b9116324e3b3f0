/*
 * Switches between two sets of cameras as the sibling ARController enters or leaves AR. When AR is
 * on, the AR cameras are enabled and the freeplay cameras are disabled, and the reverse when AR is
 * off. Start subscribes to the change event and applies the current state once, so the cameras
 * match before any change fires. OnDestroy removes the subscription.
 */
using UnityEngine;

namespace Bloc.ARFramework
{
    [RequireComponent(typeof(ARController))]
    public class ARCameraController : MonoBehaviour
    {
        [Header("Cameras")]
        [SerializeField] private Camera[] freeplayCameras = new Camera[0];
        [SerializeField] private Camera[] arCameras = new Camera[0];

        private ARController arController;

        /// <summary>
        /// Only the AR cameras' culling masks change here, so the freeplay cameras keep showing the
        /// layer either way. The layer is a bit index: for layer 8, the mask bit is 1 &lt;&lt; 8 =
        /// 256, which is OR-ed in to show the layer or cleared to hide it.
        /// </summary>
        public void SetLayerVisibility(int layer, bool visible)
        {
            foreach (var camera in arCameras)
            {
                if (visible)
                {
                    camera.cullingMask |= (1 << layer);
                }
                else
                {
                    camera.cullingMask &= ~(1 << layer);
                }
            }
        }

        protected virtual void Awake()
        {
            TryGetComponent(out arController);
        }

        protected virtual void Start()
        {
            arController.OnARStateChanged.AddListener(ARController_OnARStateChanged);
            ARController_OnARStateChanged(arController.IsAR);
        }

        protected virtual void OnDestroy()
        {
            arController.OnARStateChanged.RemoveListener(ARController_OnARStateChanged);
        }

        private void ARController_OnARStateChanged(bool isAR)
        {
            foreach (var camera in freeplayCameras)
            {
                camera.enabled = !isAR;
            }

            foreach (var camera in arCameras)
            {
                camera.enabled = isAR;
            }
        }
    }
}
