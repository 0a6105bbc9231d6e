// Stands in for the Unity engine: only the members that the mods and the example call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StbImageSharp;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        bool destroyed;

        // False when null or destroyed.
        public static implicit operator bool(Object obj)
        {
            return (object)obj != null && !obj.destroyed;
        }

        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
        }

        // Nothing is unloaded between scenes here, so there is nothing to keep.
        public static void DontDestroyOnLoad(Object obj)
        {
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        // True while a component's constructor runs, where the engine creates no texture.
        internal static bool constructing;
        public Transform transform;
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Creates the component, then sends it Awake and Start where its class has them.
        public Component AddComponent(Type type)
        {
            Component component;
            constructing = true;
            try
            {
                component = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                constructing = false;
            }
            component.name = name;
            component.gameObject = this;
            components.Add(component);
            foreach (string message in new[] { "Awake", "Start" })
            {
                type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(component, null);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    // A named place in a model, with the transforms set under it.
    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform parent)
        {
            parent.children.Add(this);
        }

        // The first transform of that name below this one, or null.
        public Transform FindBelow(string childName)
        {
            foreach (Transform child in children)
            {
                Transform found = child.name == childName ? child : child.FindBelow(childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public enum TextureFormat
    {
        ARGB32
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            if (GameObject.constructing)
            {
                throw new InvalidOperationException("No texture can be created in a MonoBehaviour constructor; create it in Awake or Start.");
            }
            this.width = width;
            this.height = height;
        }

        // Decodes the image; on success the texture takes its size, else it stays as it was.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            return true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
