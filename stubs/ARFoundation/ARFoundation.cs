// Stand-in for AR Foundation (UnityEngine.XR.ARFoundation, UnityEngine.XR.ARSubsystems), a device's
// tracking: floors that the host reports detected become planes, and raycasts from the AR camera hit them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.XR.ARSubsystems
{
    public enum TrackableType { PlaneWithinPolygon }
}

namespace UnityEngine.XR.ARFoundation
{
    using UnityEngine.XR.ARSubsystems;

    public class ARSession : MonoBehaviour
    {
        public void Reset() => Console.WriteLine("ARSession reset");
    }

    /// <summary>A detected floor: level, centred on its position, size wide (x) and long (z).</summary>
    public class ARPlane : MonoBehaviour
    {
        public Vector2 size = new Vector2(10, 10);
    }

    public class ARPlaneMeshVisualizer : MonoBehaviour { }

    public class ARPlanesChangedEventArgs
    {
        public List<ARPlane> added, updated;
    }

    public class ARPlaneManager : MonoBehaviour
    {
        public GameObject planePrefab;
        public event Action<ARPlanesChangedEventArgs> planesChanged;

        internal readonly List<ARPlane> planes = new List<ARPlane>();
        readonly List<Vector3> detected = new List<Vector3>();

        /// <summary>The host reports a floor at this point; it is added on the manager's next frame.</summary>
        public void Detect(Vector3 floorPoint) => detected.Add(floorPoint);

        // A plane is reported in added on the frame it appears and in updated on each frame after.
        void Update()
        {
            var changes = new ARPlanesChangedEventArgs { added = new List<ARPlane>(), updated = planes.ToList() };
            foreach (var point in detected)
            {
                var go = new GameObject(planePrefab.name) { tag = planePrefab.tag, layer = planePrefab.layer };
                go.transform.position = point;
                go.AddComponent<ARPlaneMeshVisualizer>();
                var plane = go.AddComponent<ARPlane>();
                planes.Add(plane);
                changes.added.Add(plane);
            }
            detected.Clear();
            if (planes.Count > 0) planesChanged?.Invoke(changes);
        }
    }

    public struct ARRaycastHit
    {
        public Pose pose;
        public float distance;
    }

    public class ARRaycastManager : MonoBehaviour
    {
        /// <summary>Casts the screen point from the AR camera onto the tracked planes, nearest hit first.</summary>
        public bool Raycast(Vector2 screenPoint, List<ARRaycastHit> hitResults, TrackableType trackableTypes)
        {
            hitResults.Clear();
            var ray = GetComponentInChildren<Camera>().ScreenPointToRay(screenPoint);
            foreach (var plane in GetComponent<ARPlaneManager>().planes.Where(p => p.gameObject.activeInHierarchy))
            {
                var center = plane.transform.position;
                float distance = (center.y - ray.origin.y) / ray.direction.y;
                if (!(distance > 0)) continue;
                var point = ray.origin + ray.direction * distance;
                if (Mathf.Abs(point.x - center.x) > plane.size.x / 2 || Mathf.Abs(point.z - center.z) > plane.size.y / 2) continue;
                hitResults.Add(new ARRaycastHit { pose = new Pose(point, plane.transform.rotation), distance = distance });
            }
            hitResults.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hitResults.Count > 0;
        }
    }
}
