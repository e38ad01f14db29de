// Stand-in for the maker's config-built UI library (namespace Priralin): the containers, draw calls,
// toggle buttons and labels that UISystem builds from the configs. Buttons are the global
// UIControl_Button.
using System.Collections.Generic;
using UnityEngine;

namespace Priralin
{
    public class UIControl_Container : UIControl
    {
        public delegate bool CollideFunc(UIControl control, Vector2 point);

        /// <summary>
        /// When set, the hit test used instead of the control's rectangle.
        /// </summary>
        public CollideFunc customCollideFunc;
        public List<UIControlHandler> handlers = new List<UIControlHandler>();
        protected List<UIControl> children = new List<UIControl>();

        /// <summary>
        /// Whether the point is inside the control's rectangle on screen.
        /// </summary>
        public static bool DefaultCollideFunc(UIControl control, Vector2 point)
        {
            return control.ComputeFinalDimensions().Contains(point);
        }

        public override bool Collides(Vector2 point)
        {
            if (this.customCollideFunc != null)
            {
                return this.customCollideFunc(this, point);
            }
            return DefaultCollideFunc(this, point);
        }

        /// <summary>
        /// The first child of type T with that id (any id when null), searching the children's children
        /// too when recursive; default(T) when there is none.
        /// </summary>
        public T FindControl<T>(string id, bool recursive)
        {
            List<T> found = this.FindControls<T>(id, recursive);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T FindControl<T>(bool recursive)
        {
            return this.FindControl<T>(null, recursive);
        }

        /// <summary>
        /// Every child of type T with that id (any id when null), in order, each followed by its own
        /// when recursive.
        /// </summary>
        public List<T> FindControls<T>(string id, bool recursive)
        {
            List<T> found = new List<T>();
            this.CollectControls<T>(id, recursive, found);
            return found;
        }

        private void CollectControls<T>(string id, bool recursive, List<T> found)
        {
            foreach (UIControl c in this.children)
            {
                if (c is T && (id == null || c.id == id))
                {
                    found.Add((T)(object)c);
                }
                if (recursive && c is UIControl_Container)
                {
                    ((UIControl_Container)c).CollectControls<T>(id, recursive, found);
                }
            }
        }

        public void Add<T>(T control, bool unused)
        {
            UIControl c = (UIControl)(object)control;
            c.parent = this;
            this.children.Add(c);
        }

        public void Remove(UIControl control)
        {
            this.children.Remove(control);
            control.parent = null;
        }

        public void RemoveAll()
        {
            foreach (UIControl c in this.children)
            {
                c.parent = null;
            }
            this.children.Clear();
        }

        /// <summary>
        /// Runs the handlers, dropping each one whose Update returns false.
        /// </summary>
        public void UpdateHandlers()
        {
            foreach (UIControlHandler h in this.handlers.ToArray())
            {
                if (!h.Update())
                {
                    this.handlers.Remove(h);
                }
            }
        }
    }

    public class UIControl_DrawCall : UIControl_Container
    {
        private GameObject gameObject;

        /// <summary>
        /// The object that draws the control: its renderer's material colour is the colour shown.
        /// </summary>
        public GameObject GetGameObject()
        {
            if (this.gameObject == null)
            {
                this.gameObject = new GameObject(this.id);
                this.gameObject.AddComponent<Renderer>();
            }
            return this.gameObject;
        }
    }

    /// <summary>
    /// Selected when clicked (pressed and released over it); the other toggle buttons of its tree are
    /// then deselected.
    /// </summary>
    public class UIControl_ToggleButton : UIControl_Container
    {
        public bool selected;
        private bool pressed;

        public override void UpdateInput()
        {
            bool over = this.enabled && this.BranchVisible() && this.Collides(MousePoint());
            if (Input.GetMouseButtonDown(0))
            {
                this.pressed = over;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (this.pressed && over)
                {
                    this.Select();
                }
                this.pressed = false;
            }
        }

        private void Select()
        {
            UIControl root = this;
            while (root.parent != null)
            {
                root = root.parent;
            }
            foreach (UIControl_ToggleButton t in ((UIControl_Container)root).FindControls<UIControl_ToggleButton>(null, true))
            {
                t.selected = false;
            }
            this.selected = true;
        }
    }

    public class UIControl_Label : UIControl
    {
        public string text;

        /// <summary>
        /// Lays the text out again in the label's rectangle. Nothing is drawn here, so there is
        /// nothing to lay out.
        /// </summary>
        public void Realign()
        {
        }
    }
}
