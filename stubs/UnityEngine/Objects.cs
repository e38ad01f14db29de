// Stand-in for the Unity engine (UnityEngine.dll): the objects, components and assets the game's
// scripts use. Nothing is rendered and no sound is heard; the members keep what is set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class Component : Object
    {
        private GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return this.m_GameObject; }
            internal set { this.m_GameObject = value; }
        }
    }

    public class MonoBehaviour : Component
    {
        public bool useGUILayout = true;
    }

    public class GameObject : Object
    {
        private List<Component> components = new List<Component>();
        private Transform m_Transform = new Transform();

        public GameObject(string name)
        {
            this.name = name;
        }

        public Transform transform
        {
            get { return this.m_Transform; }
        }

        /// <summary>
        /// The Unity 4 shortcut to the object's Renderer component, null when it has none.
        /// </summary>
        public Renderer renderer
        {
            get
            {
                foreach (Component c in this.components)
                {
                    if (c is Renderer)
                    {
                        return (Renderer)c;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A MonoBehaviour that is added joins the player loop.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            component.name = this.name;
            this.components.Add(component);
            if (component is MonoBehaviour)
            {
                Player.Add(component as MonoBehaviour);
            }
            return component;
        }
    }

    public class Transform
    {
        public Quaternion localRotation = Quaternion.identity;
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        private Material m_Material = new Material();

        public Material material
        {
            get { return this.m_Material; }
        }
    }

    public class Texture : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>
    /// Plays nothing: a looping clip counts as playing until it is stopped, a one-shot clip until
    /// the frame after it started.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        public float volume = 1f;
        private bool playing;
        private int startFrame;

        public bool isPlaying
        {
            get { return this.playing && this.clip != null && (this.loop || Time.frameCount == this.startFrame); }
        }

        public void Play()
        {
            this.playing = true;
            this.startFrame = Time.frameCount;
        }

        public void Stop()
        {
            this.playing = false;
        }
    }
}
