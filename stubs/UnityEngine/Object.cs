// Stand-in for Unity: live GameObjects with their components and transforms, as a scene holds them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // A destroyed object counts as false, as it does in Unity.
        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        // Clones the object and its components into an active object under parent.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // Children of the original are not copied, and the clone is active even when the
            // original is not; Unity copies the whole hierarchy and keeps the original's active
            // state.
            GameObject copy = new GameObject(original.name + "(Clone)") { layer = original.layer, tag = original.tag };
            copy.transform.parent = parent;
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components)
                copy.Attach(component.Clone());
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // A component passed here fails the cast, and the object goes at once; Unity removes
            // just that component and finishes destruction at the end of the frame.
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.parent = null;
            gameObject.Remove();
        }
    }

    public class Component : Object
    {
        internal bool awake;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        internal Component Clone()
        {
            Component copy = (Component)MemberwiseClone();
            copy.awake = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the coroutine to its first yield now; the player loop resumes it each frame.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                PlayerLoop.coroutines.Add((this, routine));
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public int layer;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            scene.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Awake runs for every component that becomes active, as when Unity loads a scene.
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (activeInHierarchy)
                AwakeAll();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        // A subclass answers for its base: GetComponent<Renderer>() finds the MeshRenderer.
        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public static GameObject FindGameObjectWithTag(string tag) => scene.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
                PlayerLoop.Awake(component);
        }

        internal void Remove()
        {
            destroyed = true;
            scene.Remove(this);
            foreach (Component component in components)
                component.destroyed = true;
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Remove();
        }

        private void AwakeAll()
        {
            foreach (Component component in components.ToArray())
                PlayerLoop.Awake(component);
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    child.gameObject.AwakeAll();
        }
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>
        /// A plain world position: moving a parent leaves its children where they are, unlike
        /// Unity, where children follow.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
    }
}
