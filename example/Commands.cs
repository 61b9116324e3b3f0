using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.XR.ARFoundation;

/// <summary>
/// The start's commands, one a line: what the app's controls, the player's input and the device do.
/// README.md lists them.
/// </summary>
public static class Commands
{
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        var args = words.Skip(1).ToArray();
        switch (words[0])
        {
            case "frames":
                for (int i = int.Parse(args[0]); i > 0; i--) Engine.Frame();
                break;
            case "mouse":
                Input.SetMouse(new Vector2(Number(args[0]), Number(args[1])), args.Skip(2).Select(int.Parse).ToArray());
                break;
            case "touch":
                Input.SetTouches(args.Select(Touch).ToArray());
                break;
            case "press":
            case "release":
                Input.SetButton(args[0], words[0] == "press");
                break;
            case "axis":
                Input.SetAxis(string.Join(" ", args.SkipLast(1)), Number(args.Last()));
                break;
            case "click":
            case "begindrag":
            case "drag":
            case "enddrag":
                var type = words[0] == "click" ? EventTriggerType.PointerClick : words[0] == "begindrag" ? EventTriggerType.BeginDrag
                    : words[0] == "drag" ? EventTriggerType.Drag : EventTriggerType.EndDrag;
                Scene.Find("DragHandle").GetComponent<EventTrigger>().Deliver(type, new PointerEventData { position = new Vector2(Number(args[0]), Number(args[1])) });
                break;
            case "plane":
                Scene.Find("ARCameraRig").GetComponent<ARPlaneManager>().Detect(new Vector3(Number(args[0]), Number(args[1]), Number(args[2])));
                break;
            case "camera":
                Application.webCamAuthorized = args[0] == "grant";
                break;
            case "page":
                Scene.Find("InAppBrowserBridge").GetComponent<InAppBrowserBridge>().onJSCallback.Invoke(string.Join(" ", args));
                break;
            case "pause":
            case "resume":
                Engine.Pause(words[0] == "pause");
                break;
            case "show":
                var roots = args.Length == 0 ? Engine.Objects.Where(o => o.transform.parent == null) : new[] { Scene.Find(args[0]) };
                foreach (var root in roots) Show(root);
                break;
            default:
                Call(words[0], args);
                break;
        }
    }

    static float Number(string text) => float.Parse(text, Invariant);

    // x,y[,dx,dy[,phase]]: a touch, its move this frame and its phase (Stationary unless given).
    static Touch Touch(string text, int finger)
    {
        var parts = text.Split(',');
        return new Touch
        {
            fingerId = finger,
            position = new Vector2(Number(parts[0]), Number(parts[1])),
            deltaPosition = parts.Length > 3 ? new Vector2(Number(parts[2]), Number(parts[3])) : Vector2.zero,
            deltaTime = Time.deltaTime,
            phase = parts.Length > 4 ? Enum.Parse<TouchPhase>(parts[4], true) : TouchPhase.Stationary,
        };
    }

    // The object and its children: path, whether it is active, its pose, and what its stand-in components show.
    static void Show(GameObject go)
    {
        var t = go.transform;
        string state = go.activeSelf ? go.activeInHierarchy ? "active" : "active (hidden by a parent)" : "inactive";
        var parts = go.GetComponents<Component>().Where(c => c.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object));
        Console.WriteLine($"{Scene.Path(go)}  {state}  pos {t.position} rot {t.eulerAngles} scale {t.localScale}" + string.Concat(parts.Select(c => " | " + c)));
        foreach (var child in Engine.Objects.Where(o => o.transform.parent == t)) Show(child);
    }

    /// <summary>
    /// Type.Method args, or Type@Object.Method args where several objects carry the type: calls that
    /// public method on the component (or a static one) and prints what it returns.
    /// </summary>
    static void Call(string spec, string[] args)
    {
        int dot = spec.LastIndexOf('.');
        string typeName = spec.Substring(0, dot), methodName = spec.Substring(dot + 1), objectName = null;
        int at = typeName.IndexOf('@');
        if (at >= 0)
        {
            objectName = typeName.Substring(at + 1);
            typeName = typeName.Substring(0, at);
        }
        var type = typeof(GameController).Assembly.GetTypes().Single(t => t.Name == typeName || t.FullName == typeName);
        var method = type.GetMethods().First(m => m.Name == methodName && m.GetParameters().Length >= args.Length
            && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
        object target = null;
        if (!method.IsStatic)
        {
            var carriers = objectName == null ? Engine.Objects : new[] { Scene.Find(objectName) };
            var found = carriers.SelectMany(o => o.GetComponents<Component>()).Where(type.IsInstanceOfType).ToList();
            target = found.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? found.First();
        }
        var values = method.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        var result = method.Invoke(target, values);
        if (method.ReturnType != typeof(void)) Console.WriteLine(System.Convert.ToString(result, Invariant));
    }

    static object Convert(string text, Type type) =>
        type.IsEnum ? Enum.Parse(type, text, true) : System.Convert.ChangeType(text, type, Invariant);
}
