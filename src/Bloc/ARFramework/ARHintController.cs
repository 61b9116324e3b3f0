/*
 * Shows at most one of three AR hints at a time, and only while AR is on. The priority order is
 * the safety message, then the plane-detection hint, then the placement hint. Three flags record
 * which hints are still wanted. The confirm button clears one flag, and ARModelController's
 * plane-count and model-visibility events set the other two. Every change recomputes all three
 * objects. A PlayerPrefs integer lets the user suppress the safety message on later runs.
 */
using UnityEngine;

namespace Bloc.ARFramework
{
    public class ARHintController : MonoBehaviour
    {
        [Header("Controllers")]
        [SerializeField] private ARController arController;
        [SerializeField] private ARModelController arModelController;
        
        [Header("UI")]
        [SerializeField] private GameObject arSafetyMessage;
        [SerializeField] private GameObject arPlaneDetectionHint;
        [SerializeField] private GameObject arPlacementHint;

        [Header("Preferences")]
        [SerializeField] private string disableARHintPref = "Bloc.ARFramework.ARHintController.DisableARHint";

        private bool showARSafetyMessage = true;
        private bool showARPlaneDetectionHint = true;
        private bool showARPlacementHint = true;

        public void Toggle_DisableARHint(bool disableARHint)
        {
            PlayerPrefs.SetInt(disableARHintPref, disableARHint ? 1 : 0);
            PlayerPrefs.Save();
        }

        public void Button_ConfirmSafetyMessage()
        {
            showARSafetyMessage = false;
            UpdateHintsVisibility();
        }

        public void ARModelController_PlaneCountChanged(int planeCount)
        {
            // Any count of one or more hides the plane hint, and a count of zero shows it again.
            showARPlaneDetectionHint = planeCount < 1;
            UpdateHintsVisibility();
        }

        public void ARModelController_ModelVisibilityChanged(bool modelVisible)
        {
            showARPlacementHint = !modelVisible;
            UpdateHintsVisibility();
        }

        protected virtual void Awake()
        {
            arModelController.OnPlaneCountChanged.AddListener(ARModelController_PlaneCountChanged);
            arModelController.OnModelVisibilityChanged.AddListener(ARModelController_ModelVisibilityChanged);
        }

        protected virtual void Start()
        {
            // A missing key reads as 0, so the safety message shows until the toggle has stored 1.
            showARSafetyMessage = PlayerPrefs.GetInt(disableARHintPref) == 0;
            UpdateHintsVisibility();
        }

        protected virtual void OnDestroy()
        {
            if (arModelController)
            {
                arModelController.OnPlaneCountChanged.RemoveListener(ARModelController_PlaneCountChanged);
                arModelController.OnModelVisibilityChanged.RemoveListener(ARModelController_ModelVisibilityChanged);
            }
        }

        private void UpdateHintsVisibility()
        {
            // IsAR is read at call time and not tracked, so the hints reflect the AR state as of
            // the latest input that triggered an update.
            bool isARMode = arController.IsAR;
            arSafetyMessage.SetActive(isARMode && showARSafetyMessage);
            // Each later hint checks the activeSelf values already set on the lines above, so the
            // order of these three lines defines the priority.
            arPlaneDetectionHint.SetActive(isARMode && showARPlaneDetectionHint && !arSafetyMessage.activeSelf);
            arPlacementHint.SetActive(isARMode && showARPlacementHint && !arPlaneDetectionHint.activeSelf && !arSafetyMessage.activeSelf);
        }
    }
}
