// Stand-in for the maker's config-built UI library (namespace Priralin): the UI that runs the trees
// of controls each frame, the handlers, and UISystem, which builds controls from the JSON configs in
// Resources/NewUI.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Priralin
{
    /// <summary>
    /// Behaviour a config gives a control by type name; it runs once a frame until Update returns false.
    /// </summary>
    public abstract class UIControlHandler
    {
        public UIControl owner;

        public virtual bool Update()
        {
            return false;
        }
    }

    public class UI
    {
        private List<UIControl_DrawCall> trees = new List<UIControl_DrawCall>();

        public void Add(UIControl_DrawCall control, bool unused)
        {
            this.trees.Add(control);
        }

        /// <summary>
        /// Once a frame: the mouse's input for every control of the trees, then their handlers.
        /// </summary>
        public void Update()
        {
            List<UIControl> all = new List<UIControl>();
            foreach (UIControl_DrawCall tree in this.trees)
            {
                all.Add(tree);
                all.AddRange(tree.FindControls<UIControl>(null, true));
            }
            foreach (UIControl c in all)
            {
                c.UpdateInput();
            }
            foreach (UIControl c in all)
            {
                if (c is UIControl_Container)
                {
                    ((UIControl_Container)c).UpdateHandlers();
                }
            }
        }
    }

    /// <summary>
    /// A config is a JSON array of control trees. Each control is an object with type (DrawCall,
    /// Container, ToggleButton, Label or Button), id, rect [x, y, width, height] within its parent,
    /// and where needed text (Label), handler (a UIControlHandler's type name) and children.
    /// </summary>
    public static class UISystem
    {
        private static Dictionary<string, JsonData> controls = new Dictionary<string, JsonData>();

        public static void RegisterConfig(string path)
        {
            JsonData trees = JsonMapper.ToObject(Content.LoadText(path));
            for (int i = 0; i < trees.Count; i++)
            {
                controls[(string)trees[i]["id"]] = trees[i];
            }
        }

        /// <summary>
        /// A new control, children included, built from the registered tree with that id; null when
        /// there is none.
        /// </summary>
        public static T CreateControl<T>(string id)
        {
            JsonData node;
            if (!controls.TryGetValue(id, out node))
            {
                return default(T);
            }
            return (T)(object)Build(node);
        }

        private static UIControl Build(JsonData node)
        {
            UIControl control;
            switch ((string)node["type"])
            {
                case "DrawCall": control = new UIControl_DrawCall(); break;
                case "Container": control = new UIControl_Container(); break;
                case "ToggleButton": control = new UIControl_ToggleButton(); break;
                case "Label": control = new UIControl_Label(); break;
                case "Button": control = new UIControl_Button(); break;
                default: control = new UIControl(); break;
            }
            control.id = (string)node["id"];
            JsonData r = node["rect"];
            control.m_Rect = new Rect((int)r[0], (int)r[1], (int)r[2], (int)r[3]);
            if (control is UIControl_Label)
            {
                ((UIControl_Label)control).text = (string)node["text"];
            }
            if (node.ContainsKey("handler"))
            {
                UIControlHandler handler = (UIControlHandler)Activator.CreateInstance(Type.GetType((string)node["handler"]));
                handler.owner = control;
                ((UIControl_Container)control).handlers.Add(handler);
            }
            if (node.ContainsKey("children"))
            {
                JsonData children = node["children"];
                for (int i = 0; i < children.Count; i++)
                {
                    ((UIControl_Container)control).Add<UIControl>(Build(children[i]), true);
                }
            }
            return control;
        }
    }
}
