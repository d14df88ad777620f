// Stands in for the Unity engine: objects, components and the live scene. No renderer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();

        // A copy of the GameObject with copies of its components, entered into the scene.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored and child objects are not copied, unlike Unity,
            // which sets the copy's rotation and clones the whole hierarchy.
            var copy = new GameObject(original.name);
            copy.tag = original.tag;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            copy.transform.position = position;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Removal here is immediate and leaves child objects in the scene, unlike Unity, which
            // destroys at the end of the frame and takes the children too.
            scene.Remove(obj as GameObject);
        }

        public static T[] FindObjectsOfType<T>()
        {
            return scene.ToArray().SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string name;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;

        // A child's position is its parent's plus its localPosition; the parent's rotation is ignored.
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Transform root
        {
            get { return parent == null ? this : parent.root; }
        }

        // (0,1,0) turned by z, then x, then y.
        public Vector3 up
        {
            get
            {
                var r = localEulerAngles * (float)(Math.PI / 180);
                float sx = (float)Math.Sin(r.x), cx = (float)Math.Cos(r.x);
                float sy = (float)Math.Sin(r.y), cy = (float)Math.Cos(r.y);
                float sz = (float)Math.Sin(r.z), cz = (float)Math.Cos(r.z);
                return new Vector3(-sz * cy + cz * sx * sy, cz * cx, sz * sy + cz * sx * cy);
            }
        }

        public void Rotate(float x, float y, float z)
        {
            // Angles add without wrapping, unlike Unity, whose localEulerAngles read back within 0
            // to 360.
            localEulerAngles = localEulerAngles + new Vector3(x, y, z);
        }
    }
}
