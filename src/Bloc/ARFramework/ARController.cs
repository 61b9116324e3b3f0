/*
 * Holds the AR on/off flag and keeps the ARFoundation session enabled to match it. Every write to
 * IsAR goes through TrySetARState, which falls back to off when webcam permission is missing. It
 * then raises two events, one with the state and one with its negation, so listeners can bind to
 * either polarity. Pausing the app while in AR resets the session.
 */
using UnityEngine;

using ARSession = UnityEngine.XR.ARFoundation.ARSession;

namespace Bloc.ARFramework
{
    public class ARController : MonoBehaviour
    {
        [Header("Events")]
        [SerializeField] public ARStateChangedEvent OnARStateChanged = new ARStateChangedEvent();
        [SerializeField] public ARStateChangedEvent OnARStateChangedInverted = new ARStateChangedEvent();

        [Header("ARFoundation Components")]
        [SerializeField] private ARSession foundationSession;
        
        private bool isAR;

        public bool IsAR
        {
            get => isAR;
            // The setter does not store the value directly, so reading IsAR right after setting it
            // true can return false.
            set => TrySetARState(value);
        }

        protected virtual void Start()
        {
            new WebCamTexture();
        }

        protected virtual void OnApplicationPause(bool pauseStatus)
        {
            if (IsAR)
            {
                if (pauseStatus)
                {
                    foundationSession.Reset();
                }
            }
        }

        private void TrySetARState(bool desiredARState)
        {
            if (desiredARState && !HasCameraPermission())
            {
                // The code does not wait for the user's answer, so this call always leaves AR off,
                // and IsAR has to be set again once permission is granted.
                RequestCameraPermission();
                desiredARState = false;
            }

            foundationSession.enabled = desiredARState;
            isAR = desiredARState;

            // There is no check against the previous state, so both events fire on every set, even
            // when the value did not change.
            OnARStateChanged?.Invoke(isAR);
            OnARStateChangedInverted?.Invoke(!isAR);
        }

        private bool HasCameraPermission()
        {
            return Application.HasUserAuthorization(UserAuthorization.WebCam);
        }

        private void RequestCameraPermission()
        {
            Application.RequestUserAuthorization(UserAuthorization.WebCam);
        }
    }

    [System.Serializable]
    public class ARStateChangedEvent : UnityEngine.Events.UnityEvent<bool> { }
}
