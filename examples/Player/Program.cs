using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.XR.Interaction.Toolkit.UI;

/// <summary>
/// The start: loads scene 0, then reads the user's commands from standard input, one a line, until
/// quit or the end of input. Command output goes to standard output, the engine's log to standard
/// error.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var host = new Host();
        string line;
        while (!host.Quitting && (line = Console.ReadLine()) != null)
        {
            Console.Out.Write(host.Execute(line));
            Console.Out.Flush();
        }
        return 0;
    }
}

/// <summary>
/// Does the engine's part: runs frames and delivers the user's input to the scenes.
/// </summary>
public sealed class Host
{
    public const float FrameTime = 1f / 60f;
    const int XrPointerId = 1;

    bool quit;

    public Host()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        Frame();
    }

    public bool Quitting => quit || PlayerLoop.QuitRequested;

    static void Frame() => PlayerLoop.RunFrame(FrameTime);

    sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Runs one command and the frame after it; returns what it prints.
    /// </summary>
    public string Execute(string line)
    {
        List<string> words = Split(line);
        if (words.Count == 0)
        {
            return "";
        }
        var output = new StringBuilder();
        try
        {
            bool ranFrames = Run(words[0], words.Skip(1).ToList(), output);
            if (!ranFrames && !Quitting)
            {
                Frame();
            }
        }
        catch (CommandException e)
        {
            output.AppendLine(e.Message);
        }
        catch (Exception e)
        {
            // As the engine does with an exception in a script: it is logged and the program goes on.
            Debug.LogException(e);
        }
        return output.ToString();
    }

    /// <summary>
    /// True when the command ran its own frames.
    /// </summary>
    bool Run(string command, List<string> args, StringBuilder output)
    {
        switch (command)
        {
            case "click":
            {
                GameObject target = Target(args, out _);
                if (IsUi(target))
                {
                    Point(target);
                    EventSystem.current.PointerClick(EventSystem.MousePointerId, target);
                    return false;
                }
                // A click on something in the world: point at it, then the Select action.
                Point(target);
                Frame();
                InputAction select = Scenes.Action("Select");
                select.SetValue(1f);
                Frame();
                select.SetValue(0f);
                return true;
            }
            case "type":
            {
                GameObject target = Target(args, out List<string> rest);
                TMP_InputField field = target.GetComponent<TMP_InputField>() ?? throw new CommandException("no input field at " + target.name);
                Point(target);
                if (field.IsInteractable())
                {
                    field.text = string.Join(" ", rest);
                    field.onEndEdit.Invoke(field.text);
                }
                return false;
            }
            case "set":
            {
                GameObject target = Target(args, out List<string> rest);
                float value = Number(rest, 0);
                Point(target);
                if (target.TryGetComponent(out Slider slider))
                {
                    if (slider.IsInteractable())
                    {
                        slider.value = value;
                    }
                }
                else if (target.TryGetComponent(out TMP_Dropdown dropdown))
                {
                    if (dropdown.IsInteractable())
                    {
                        dropdown.value = (int)value;
                    }
                }
                else
                {
                    throw new CommandException("no slider or dropdown at " + target.name);
                }
                return false;
            }
            case "hover":
                if (args.Count == 0)
                {
                    EventSystem.current?.PointerMove(EventSystem.MousePointerId, null, Mouse.current.position.ReadValue());
                    SetPointer(new Vector2(-1, -1));
                }
                else
                {
                    Point(Target(args, out _));
                }
                return false;
            case "scroll":
            {
                GameObject target = Target(args, out List<string> rest);
                Point(target);
                EventSystem.current.Scroll(EventSystem.MousePointerId, target, new Vector2(0, Number(rest, 0)));
                return false;
            }
            case "drag":
            {
                GameObject target = Target(args, out List<string> rest);
                Point(target);
                EventSystem.current.Drag(EventSystem.MousePointerId, target, new Vector2(Number(rest, 0), Number(rest, 1)));
                return false;
            }
            case "press":
                Press(args);
                return false;
            case "release":
                Release(args);
                return false;
            case "look":
                Mouse.current.Look(new Vector2(Number(args, 0), Number(args, 1)));
                return false;
            case "pose":
            {
                GameObject target = Target(args, out List<string> rest);
                target.transform.localPosition = new Vector3(Number(rest, 0), Number(rest, 1), Number(rest, 2));
                if (rest.Count >= 6)
                {
                    target.transform.localEulerAngles = new Vector3(Number(rest, 3), Number(rest, 4), Number(rest, 5));
                }
                return false;
            }
            case "xr":
                return Xr(args);
            case "wait":
            {
                int frames = Math.Max(1, (int)Math.Round(Number(args, 0) / FrameTime));
                for (int i = 0; i < frames && !Quitting; i++)
                {
                    Frame();
                }
                return true;
            }
            case "show":
                Show(args.Count == 0 ? null : Target(args, out _), output);
                return true;
            case "quit":
                quit = true;
                return true;
            default:
                throw new CommandException("unknown command: " + command);
        }
    }

    #region Input
    static void Press(List<string> args)
    {
        if (args.Count == 0)
        {
            throw new CommandException("press needs an action");
        }
        string name = args[0];
        object value = 1f;
        if (args.Count > 1)
        {
            string[] parts = args[1].Split(',');
            value = parts.Length == 2 ? (object)new Vector2(Parse(parts[0]), Parse(parts[1])) : Parse(parts[0]);
        }
        if (name == "RightClick")
        {
            Mouse.current.rightButton.Set(true);
        }
        Scenes.Action(name).SetValue(value);
        // As PlayerInput sends its messages to the object it sits on.
        if (BasilicaInputHandler.Instance != null)
        {
            BasilicaInputHandler.Instance.gameObject.SendMessage("On" + name, SendMessageOptions.DontRequireReceiver);
        }
    }

    static void Release(List<string> args)
    {
        if (args.Count == 0)
        {
            throw new CommandException("release needs an action");
        }
        InputAction action = Scenes.Action(args[0]);
        action.SetValue(action.ReadValue<Vector2>() != Vector2.zero ? (object)Vector2.zero : 0f);
        if (args[0] == "RightClick")
        {
            Mouse.current.rightButton.Set(false);
        }
    }

    static void SetPointer(Vector2 screen)
    {
        Mouse.current.Move(screen);
        Scenes.Action("Point").SetValue(screen);
    }

    /// <summary>
    /// Moves the mouse onto a UI element, or onto where an object in the world is seen: through the
    /// desktop camera, or for a map object through the map shown in the desktop map.
    /// </summary>
    static void Point(GameObject target)
    {
        if (IsUi(target))
        {
            Vector2 at = target.transform.position;
            SetPointer(at);
            EventSystem.current.PointerMove(EventSystem.MousePointerId, target, at);
            return;
        }
        Vector3 world = Center(target);
        if (target.layer == LayerMask.NameToLayer("Map Object"))
        {
            Camera mapCamera = GameObject.FindGameObjectWithTag("MapCamera").GetComponent<Camera>();
            RawImage map = UnityEngine.Object.FindObjectsOfType<RawImage>().FirstOrDefault(r => r.texture == mapCamera.targetTexture)
                ?? throw new CommandException("no map is shown");
            Vector3 v = mapCamera.WorldToViewportPoint(world);
            var rect = (RectTransform)map.transform;
            Vector2 at = (Vector2)rect.position + new Vector2((v.x - rect.pivot.x) * rect.sizeDelta.x, (v.y - rect.pivot.y) * rect.sizeDelta.y);
            SetPointer(at);
            EventSystem.current.PointerMove(EventSystem.MousePointerId, map.gameObject, at);
            return;
        }
        Camera camera = GameObject.FindGameObjectWithTag("DesktopCamera")?.GetComponent<Camera>() ?? throw new CommandException("no desktop camera");
        Vector3 screen = camera.WorldToScreenPoint(world);
        if (screen.z <= 0)
        {
            throw new CommandException(target.name + " is behind the camera");
        }
        SetPointer(screen);
        EventSystem.current.PointerMove(EventSystem.MousePointerId, null, screen);
    }

    static Vector3 Center(GameObject go) =>
        go.TryGetComponent(out BoxCollider box) ? go.transform.TransformPoint(box.center) : go.transform.position;

    static bool IsUi(GameObject go) => go.transform is RectTransform;
    #endregion

    #region XR
    bool Xr(List<string> args)
    {
        if (args.Count == 0)
        {
            throw new CommandException("xr needs hover, exit or select");
        }
        GameObject hand = GameObject.Find("RightHand Controller") ?? throw new CommandException("the right controller is not active");
        switch (args[0])
        {
            case "exit":
                hand.transform.rotation = Quaternion.LookRotation(Vector3.up, Vector3.forward);
                EventSystem.current?.PointerMove(XrPointerId, null, Vector2.zero);
                return false;
            case "hover":
            case "select":
            {
                GameObject target = Target(args.Skip(1).ToList(), out _);
                if (IsUi(target))
                {
                    if (UnityEngine.Object.FindObjectOfType<XRUIInputModule>() is XRUIInputModule module && !module.enabled)
                    {
                        throw new CommandException("XR UI input is off");
                    }
                    EventSystem.current.PointerMove(XrPointerId, target, target.transform.position);
                    if (args[0] == "select")
                    {
                        EventSystem.current.PointerClick(XrPointerId, target);
                    }
                    return false;
                }
                XRBaseInteractable interactable = target.GetComponentInParent<XRBaseInteractable>();
                Aim(hand, target);
                // The ray needs a frame or two to reach it, through the XR map for a map object.
                for (int i = 0; i < 10 && HoveringInteractor(interactable) == null; i++)
                {
                    Frame();
                }
                XRBaseInteractor interactor = HoveringInteractor(interactable);
                if (interactor == null)
                {
                    throw new CommandException("the ray does not reach " + target.name);
                }
                if (args[0] == "select")
                {
                    XRInteractionManager.SelectEnter(interactor, interactable);
                    XRInteractionManager.SelectExit(interactor, interactable);
                    Frame();
                }
                return true;
            }
            default:
                throw new CommandException("xr needs hover, exit or select");
        }
    }

    static XRBaseInteractor HoveringInteractor(XRBaseInteractable interactable) =>
        interactable != null && interactable.isHovered ? interactable.hoveringInteractors[0] : null;

    /// <summary>
    /// Turns the controller towards the object, or for a map object towards where the XR map
    /// shows it.
    /// </summary>
    static void Aim(GameObject hand, GameObject target)
    {
        Vector3 point = Center(target);
        if (target.layer == LayerMask.NameToLayer("Map Object"))
        {
            Camera mapCamera = GameObject.FindGameObjectWithTag("MapCamera").GetComponent<Camera>();
            XRMapInteractable map = UnityEngine.Object.FindObjectOfType<XRMapInteractable>() ?? throw new CommandException("the XR map is not open");
            BoxCollider box = map.GetComponent<BoxCollider>();
            Vector3 v = mapCamera.WorldToViewportPoint(point);
            point = map.transform.TransformPoint(box.center + new Vector3((v.x - 0.5f) * box.size.x, (v.y - 0.5f) * box.size.y, -box.size.z / 2));
        }
        hand.transform.rotation = Quaternion.LookRotation(point - hand.transform.position);
    }
    #endregion

    #region Show
    static void Show(GameObject root, StringBuilder output)
    {
        if (root == null)
        {
            output.AppendLine($"cursor: {(Cursor.texture != null ? Cursor.texture.name : "default")}, visible={Cursor.visible}, lock={Cursor.lockState}");
            foreach (GameObject go in Roots())
            {
                ShowTree(go, PathName(go.transform), output);
            }
        }
        else
        {
            ShowTree(root, PathOf(root), output);
        }
    }

    static string PathOf(GameObject go) => go.transform.parent == null ? PathName(go.transform) : PathOf(go.transform.parent.gameObject) + "/" + PathName(go.transform);

    static void ShowTree(GameObject go, string path, StringBuilder output)
    {
        if (!go.activeInHierarchy || path.StartsWith("Prefabs"))
        {
            return;
        }
        string details = Describe(go);
        output.AppendLine(details.Length > 0 ? path + ": " + details : path);
        foreach (Transform child in go.transform)
        {
            ShowTree(child.gameObject, path + "/" + PathName(child), output);
        }
    }

    static string Describe(GameObject go)
    {
        var parts = new List<string>();
        if (!IsUi(go))
        {
            parts.Add($"pos={go.transform.position} rot={go.transform.eulerAngles}");
        }
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case TMP_Text t:
                    parts.Add("text=" + Quote(t.text));
                    break;
                case Text t:
                    parts.Add("text=" + Quote(t.text));
                    break;
                case Image i when i.sprite != null:
                    parts.Add("image=" + i.sprite.name);
                    break;
                case RawImage r when r.texture != null:
                    parts.Add("image=" + r.texture.name);
                    break;
                case Toggle t:
                    parts.Add("on=" + t.isOn);
                    break;
                case Slider s:
                    parts.Add($"value={s.value:0.##}" + (s.interactable ? "" : " interactable=False"));
                    break;
                case TMP_InputField f:
                    parts.Add("field=" + Quote(f.text) + (f.interactable ? "" : " interactable=False"));
                    break;
                case TMP_Dropdown d:
                    parts.Add($"option={d.value} of [{string.Join(", ", d.options.Select(o => o.text))}]");
                    break;
                case Button b when !b.interactable:
                    parts.Add("interactable=False");
                    break;
                case Renderer r:
                    parts.Add(DescribeRenderer(r));
                    break;
                case AudioSource a:
                    parts.Add($"audio={(a.isPlaying ? "playing" : "stopped")} clip={(a.clip != null ? a.clip.name : "none")} time={a.time:0.00} volume={a.volume:0.00}");
                    break;
                case ScrollRect sr:
                    parts.Add($"scroll=({sr.normalizedPosition.x:0.##}, {sr.normalizedPosition.y:0.##})");
                    break;
                case Camera cam when cam.orthographic:
                    parts.Add($"size={cam.orthographicSize:0.##}");
                    break;
                case Volume v:
                    foreach (VolumeComponent vc in v.profile.components)
                    {
                        if (vc is ColorAdjustments ca)
                        {
                            parts.Add($"filter={ca.colorFilter.value} saturation={ca.saturation.value:0.##}");
                        }
                        else if (vc is Vignette vg)
                        {
                            parts.Add($"vignette={vg.intensity.value:0.##}");
                        }
                    }
                    break;
                case XRBaseInteractable x when x.isHovered:
                    parts.Add("hovered");
                    break;
                case XRRayInteractor ray:
                    parts.Add($"ray raycastMask={(int)ray.raycastMask} interactionMask={(int)ray.interactionLayerMask}" + (ray.enabled ? "" : " disabled"));
                    break;
            }
            if (c is Behaviour b2 && !b2.enabled && !(c is XRRayInteractor))
            {
                parts.Add(c.GetType().Name + " disabled");
            }
        }
        return string.Join(" ", parts);
    }

    static string DescribeRenderer(Renderer r)
    {
        var text = new StringBuilder("renderer=" + (r.enabled ? "on" : "off"));
        Material m = r.sharedMaterial;
        if (m != null)
        {
            if (m.shaderKeywords.Length > 0)
            {
                text.Append(" keywords=" + string.Join(",", m.shaderKeywords));
            }
            if (m.mainTexture != null)
            {
                text.Append(" texture=" + m.mainTexture.name);
            }
        }
        var block = new MaterialPropertyBlock();
        r.GetPropertyBlock(block);
        if (!block.isEmpty)
        {
            text.Append($" smoothness={block.GetFloat("_Smoothness"):0.##}");
        }
        return text.ToString();
    }

    static string Quote(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
    #endregion

    #region Paths
    /// <summary>
    /// The roots of the loaded scene and of the objects kept across loads.
    /// </summary>
    static IEnumerable<GameObject> Roots()
    {
        IEnumerable<GameObject> roots = SceneManager.GetActiveScene().GetRootGameObjects();
        if (CentralHandler.Instance != null)
        {
            roots = roots.Concat(CentralHandler.Instance.gameObject.scene.GetRootGameObjects());
        }
        return roots;
    }

    /// <summary>
    /// Names from a root down, as Transform.Find reads them; "Name#2" is the second of siblings
    /// that share a name.
    /// </summary>
    static GameObject Find(string path) => Find(Roots().Select(r => r.transform), path.Trim('/').Split('/'), 0);

    static GameObject Find(IEnumerable<Transform> level, string[] parts, int at)
    {
        string part = parts[at];
        int hash = part.LastIndexOf('#');
        bool numbered = hash > 0 && int.TryParse(part.Substring(hash + 1), out _);
        string name = numbered ? part.Substring(0, hash) : part;
        IEnumerable<Transform> named = level.Where(t => t.name == name);
        if (numbered)
        {
            named = named.Skip(int.Parse(part.Substring(hash + 1)) - 1).Take(1);
        }
        foreach (Transform t in named)
        {
            GameObject found = at == parts.Length - 1 ? t.gameObject : Find(t.Cast<Transform>(), parts, at + 1);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// The name as a path gives it: "#N" added for the N-th of siblings that share a name.
    /// </summary>
    static string PathName(Transform t)
    {
        IEnumerable<Transform> siblings = t.parent != null ? t.parent.Cast<Transform>() : Roots().Select(r => r.transform);
        int nth = siblings.TakeWhile(s => s != t).Count(s => s.name == t.name) + 1;
        return nth > 1 ? t.name + "#" + nth : t.name;
    }

    /// <summary>
    /// The longest run of leading words that names an object; the words after it are returned.
    /// </summary>
    static GameObject Target(List<string> args, out List<string> rest)
    {
        for (int n = args.Count; n > 0; n--)
        {
            GameObject go = Find(string.Join(" ", args.Take(n)));
            if (go != null)
            {
                rest = args.Skip(n).ToList();
                return go;
            }
        }
        throw new CommandException("no object at " + string.Join(" ", args));
    }

    static List<string> Split(string line)
    {
        var words = new List<string>();
        var current = new StringBuilder();
        bool quoted = false;
        foreach (char ch in line.Trim())
        {
            if (ch == '"')
            {
                quoted = !quoted;
            }
            else if (char.IsWhiteSpace(ch) && !quoted)
            {
                if (current.Length > 0)
                {
                    words.Add(current.ToString());
                    current.Clear();
                }
            }
            else
            {
                current.Append(ch);
            }
        }
        if (current.Length > 0)
        {
            words.Add(current.ToString());
        }
        return words;
    }

    static float Number(List<string> args, int index)
    {
        if (index >= args.Count)
        {
            throw new CommandException("a number is missing");
        }
        return Parse(args[index]);
    }

    static float Parse(string s)
    {
        if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
        {
            throw new CommandException("not a number: " + s);
        }
        return f;
    }
    #endregion
}
