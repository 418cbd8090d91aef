// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms and
// the attributes the scripts carry. The lifecycle itself is in PlayerLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    #region Attributes
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    /// <summary>
    /// AddComponent adds the named components first when the object lacks them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SelectionBaseAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute
    {
    }

    /// <summary>
    /// Lower orders wake and update first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }

        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }
    }
    #endregion

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null, as in the engine.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;

        internal virtual void SetName(string value)
        {
            objectName = value ?? "";
        }

        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => GetInstanceID();

        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            PlayerLoop.QueueDestroy(obj);
        }

        public static void Destroy(Object obj, float t)
        {
            // In this stub the delay t is ignored, so the object goes at the end of this frame.
            // Unity waits t seconds before destroying it.
            PlayerLoop.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.ownScene = SceneManagement.SceneManager.dontDestroyOnLoadScene;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        /// <summary>
        /// Clones a game object with its whole hierarchy; references into the clone are remapped.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (original is GameObject go)
            {
                return PlayerLoop.Cloner.Clone(go, out _);
            }
            if (original is Component c)
            {
                PlayerLoop.Cloner.Clone(c.gameObject, out Dictionary<Object, Object> map);
                return map[c];
            }
            if (original is ScriptableObject so)
            {
                return PlayerLoop.Cloner.CloneAsset(so);
            }
            // In this stub other Object types, such as a TextAsset, throw here, whereas Unity
            // clones them.
            throw new ArgumentException("The object to instantiate is null or of an unsupported type.");
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object =>
            Find<T>(includeInactive).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Find<T>(includeInactive).ToArray();

        static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in SceneManagement.SceneManager.AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T t)
                {
                    yield return t;
                }
                foreach (Component c in go.components)
                {
                    if (c is T tc && !c.destroyed)
                    {
                        yield return tc;
                    }
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        static readonly string[] builtInTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };

        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal SceneManagement.Scene ownScene;
        [NonSerialized] bool active = true;
        [NonSerialized] string objectTag = "Untagged";
        [NonSerialized] Transform objectTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            ownScene = SceneManagement.SceneManager.GetActiveScene();
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            objectTransform = rect ? new RectTransform() : new Transform();
            objectTransform.Attach(this);
            this.components.Add(objectTransform);
            SceneManagement.SceneManager.AddRoot(this);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform => objectTransform;

        public GameObject gameObject => this;

        /// <summary>
        /// This stub stores any int. Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        public SceneManagement.Scene scene
        {
            get
            {
                GameObject root = transform.root.gameObject;
                return root.ownScene;
            }
        }

        public string tag
        {
            get => objectTag;
            set
            {
                CheckTag(value);
                objectTag = value;
            }
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => objectTag == tag;

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            PlayerLoop.ActivationChanged(this, was);
        }

        internal static void CheckTag(string tag)
        {
            if (Array.IndexOf(builtInTags, tag) < 0 && !TagManager.tags.Contains(tag))
            {
                throw new UnityException($"Tag: {tag} is not defined.");
            }
        }

        #region Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(objectTransform))
                {
                    Transform replacement = (Transform)Activator.CreateInstance(componentType, true);
                    replacement.Attach(this);
                    objectTransform.MoveTo(replacement);
                    components[components.IndexOf(objectTransform)] = replacement;
                    objectTransform = replacement;
                }
                return objectTransform;
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning($"Can't add component '{componentType.Name}' to {name} because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            components.Add(c);
            PlayerLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false) =>
            InChildren(type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            InChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            InChildren(type, includeInactive).ToArray();

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        public Component GetComponentInParent(Type type)
        {
            // This stub also searches inactive parents. Unity's GetComponentInParent, when called
            // without includeInactive, returns only components on active game objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            foreach (Component c in components.ToArray())
            {
                if (type.IsInstanceOfType(c))
                {
                    yield return c;
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                foreach (Component c in child.gameObject.InChildren(type, includeInactive))
                {
                    yield return c;
                }
            }
        }
        #endregion

        /// <summary>
        /// Calls the named method on every script of this object, as PlayerInput's messages do.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
            {
                received |= PlayerLoop.Send(mb, methodName, out _);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError($"SendMessage {methodName} has no receiver!");
            }
        }

        /// <summary>
        /// An active object by name, or by a path of names; a path that starts with a slash starts
        /// at a root.
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            IEnumerable<GameObject> first = name.StartsWith("/") ? SceneManagement.SceneManager.Roots() : SceneManagement.SceneManager.AllGameObjects();
            foreach (GameObject go in first)
            {
                if (go.name == parts[0])
                {
                    Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Throws UnityException for a tag the project does not define.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            CheckTag(tag);
            return SceneManagement.SceneManager.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.objectTag == tag);
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;

        internal void Attach(GameObject go)
        {
            owner = go;
        }

        /// <summary>
        /// Set once Awake has run (or would have, for a component with no scripts).
        /// </summary>
        [NonSerialized] internal bool awoken;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        internal override string GetName() => owner.name;

        internal override void SetName(string value)
        {
            owner.name = value;
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public bool CompareTag(string tag) => owner.CompareTag(tag);

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => owner.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => owner.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool isEnabled = true;

        /// <summary>
        /// True while OnEnable has run and OnDisable has not.
        /// </summary>
        [NonSerialized] internal bool enabledCalled;
        [NonSerialized] internal bool started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                PlayerLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => enabledCalled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => PlayerLoop.StopCoroutine(routine);

        public void StopAllCoroutines() => PlayerLoop.StopAllCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            PlayerLoop.Send(so, "Awake", out _);
            PlayerLoop.Send(so, "OnEnable", out _);
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Divide(unrotated.x, localScale.x), Divide(unrotated.y, localScale.y), Divide(unrotated.z, localScale.z));
        }

        static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            for (Transform t = newParent; t != null; t = t.parentTransform)
            {
                if (t == this)
                {
                    Debug.LogError("A transform cannot be made a child of itself or of its children.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            SceneManagement.Scene scene = gameObject.scene;

            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                SceneManagement.SceneManager.RemoveRoot(gameObject);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else
            {
                gameObject.ownScene = scene;
                SceneManagement.SceneManager.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            PlayerLoop.ActivationChanged(gameObject, wasActive);
        }

        /// <summary>
        /// Moves the hierarchy and pose of this transform onto one that replaces it.
        /// </summary>
        internal virtual void MoveTo(Transform replacement)
        {
            replacement.localPosition = localPosition;
            replacement.localRotation = localRotation;
            replacement.localScale = localScale;
            replacement.parentTransform = parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = replacement;
            }
            replacement.children.AddRange(children);
            foreach (Transform child in children)
            {
                child.parentTransform = replacement;
            }
            children.Clear();
        }

        public int GetSiblingIndex() =>
            parentTransform != null ? parentTransform.children.IndexOf(this) : SceneManagement.SceneManager.RootIndex(gameObject);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
            {
                SceneManagement.SceneManager.SetRootIndex(gameObject, index);
                return;
            }
            List<Transform> siblings = parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        /// <summary>
        /// Follows a path of child names, inactive children included.
        /// </summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
            {
                yield return children[i];
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Anchors are taken to sit at the parent's pivot, so this is the local position in the plane.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    /// <summary>
    /// The project's tags and layers, read from ProjectSettings/TagManager.asset beside the program.
    /// </summary>
    internal static class TagManager
    {
        static List<string> tagList;
        static string[] layerNames;

        internal static List<string> tags
        {
            get
            {
                Load();
                return tagList;
            }
        }

        internal static int NameToLayer(string layerName)
        {
            Load();
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layerNames, layerName);
        }

        static void Load()
        {
            if (tagList != null)
            {
                return;
            }
            tagList = new List<string>();
            var layers = new List<string>();
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectSettings", "TagManager.asset");
            List<string> section = null;
            foreach (string line in File.ReadAllLines(file))
            {
                string trimmed = line.Trim();
                if (trimmed == "tags:")
                {
                    section = tagList;
                }
                else if (trimmed == "layers:")
                {
                    section = layers;
                }
                else if (section != null && trimmed.StartsWith("-"))
                {
                    section.Add(trimmed.Substring(1).Trim());
                }
                else if (trimmed.Length > 0)
                {
                    section = null;
                }
            }
            layerNames = layers.ToArray();
        }
    }
}
