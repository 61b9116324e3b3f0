// Stand-in for Unity's Camera, Canvas, Renderer and Material (UnityEngine): no pixels are drawn, but a
// camera's projections are worked out from its transform, projection and rect.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int cullingMask { get; set; } = -1;

        // Half the view's height and width at one unit of depth (perspective) or at any depth (orthographic).
        float HalfHeight => orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float HalfWidth => HalfHeight * Screen.width * rect.width / (Screen.height * rect.height);

        // From a screen point to -1..1 across the camera's rect.
        Vector2 ToView(Vector3 screen) => new Vector2(
            (screen.x / Screen.width - rect.x) / rect.width * 2 - 1,
            (screen.y / Screen.height - rect.y) / rect.height * 2 - 1);

        public Ray ScreenPointToRay(Vector3 position)
        {
            var view = ToView(position);
            if (orthographic)
            {
                return new Ray(transform.position + transform.rotation * new Vector3(view.x * HalfWidth, view.y * HalfHeight, 0), transform.forward);
            }
            // The ray starts at the camera's position, while Unity's starts on the near clip
            // plane, so a hit distance here counts from the camera.
            return new Ray(transform.position, transform.rotation * new Vector3(view.x * HalfWidth, view.y * HalfHeight, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = orthographic ? 1 : local.z;
            float vx = local.x / (depth * HalfWidth), vy = local.y / (depth * HalfHeight);
            return new Vector3((rect.x + (vx + 1) / 2 * rect.width) * Screen.width, (rect.y + (vy + 1) / 2 * rect.height) * Screen.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var view = ToView(position);
            float depth = orthographic ? 1 : position.z;
            return transform.position + transform.rotation * new Vector3(view.x * HalfWidth * depth, view.y * HalfHeight * depth, position.z);
        }

        public override string ToString() => $"Camera enabled {enabled} rect {rect} cullingMask {cullingMask}";
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var value) ? value : Vector2.zero;

        public override string ToString() => string.Join(" ", offsets.Select(o => $"{o.Key} offset {o.Value}"));
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] materials { get; set; } = new Material[0];

        public override string ToString() => $"Renderer enabled {enabled} " + string.Join(", ", materials.Select(m => m.ToString()));
    }
}
