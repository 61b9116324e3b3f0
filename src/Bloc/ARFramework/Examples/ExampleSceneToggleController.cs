/*
 * Keeps two icons in step with the sibling Toggle: the placement icon shows when the toggle is on,
 * and the rotate icon when it is off. The handler is registered in Start and removed in OnDestroy.
 * It also runs once in Start and on every OnValidate, so the icons match the toggle in the editor
 * as well as at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bloc.ARFramework.Examples
{
    [RequireComponent(typeof(Toggle))]
    public class ExampleSceneToggleController : MonoBehaviour
    {
        [Header("Placement Toggle State")]
        [SerializeField] private GameObject placementModeIcon;
        [SerializeField] private GameObject rotateModeIcon;

        private Toggle toggle;

        public void Toggle_PlacementToggleStateChanged(bool isOn)
        {
            // Unity's own null check, so an unassigned serialized field is skipped.
            if (placementModeIcon) placementModeIcon.SetActive(isOn);
            if (rotateModeIcon) rotateModeIcon.SetActive(!isOn);
        }

        protected virtual void Awake()
        {
            TryGetComponent(out toggle);
        }

        protected virtual void OnValidate()
        {
            // OnValidate can run without Awake having run, so the toggle is fetched again before
            // it is read.
            TryGetComponent(out toggle);
            Toggle_PlacementToggleStateChanged(toggle.isOn);
        }

        protected virtual void Start()
        {
            toggle.onValueChanged.AddListener(Toggle_PlacementToggleStateChanged);
            Toggle_PlacementToggleStateChanged(toggle.isOn);
        }

        protected virtual void OnDestroy()
        {
            toggle.onValueChanged.RemoveListener(Toggle_PlacementToggleStateChanged);
        }
    }
}
