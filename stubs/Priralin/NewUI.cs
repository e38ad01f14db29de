// Stand-in for the maker's config-built UI library (namespace Priralin). SKELETON: to be filled.
using System.Collections.Generic;
using UnityEngine;

namespace Priralin
{
    public abstract class UIControlHandler
    {
        public UIControl owner;

        public virtual bool Update()
        {
            return false;
        }
    }

    public class UIControl_Container : UIControl
    {
        public delegate bool CollideFunc(UIControl control, Vector2 point);

        public CollideFunc customCollideFunc;
        protected List<UIControl> children = new List<UIControl>();

        public static bool DefaultCollideFunc(UIControl control, Vector2 point)
        {
            return control != null && control.ComputeFinalDimensions().Contains(point);
        }

        public T FindControl<T>(string id, bool recursive)
        {
            return default(T);
        }

        public T FindControl<T>(bool recursive)
        {
            return default(T);
        }

        public List<T> FindControls<T>(string id, bool recursive)
        {
            return new List<T>();
        }

        public void Add<T>(T control, bool unused)
        {
        }

        public void Remove(UIControl control)
        {
        }

        public void RemoveAll()
        {
        }
    }

    public class UIControl_DrawCall : UIControl_Container
    {
        public GameObject GetGameObject()
        {
            return null;
        }
    }

    public class UIControl_ToggleButton : UIControl_Container
    {
        public bool selected;
    }

    public class UIControl_Label : UIControl
    {
        public string text;

        public void Realign()
        {
        }
    }

    public class UI
    {
        public void Add(UIControl_DrawCall control, bool unused)
        {
        }

        public void Update()
        {
        }
    }

    public static class UISystem
    {
        public static void RegisterConfig(string path)
        {
        }

        public static T CreateControl<T>(string id)
        {
            return default(T);
        }
    }
}
