// Stand-in for the maker's old immediate UI library: the list of controls on screen, which takes the
// mouse's input once a frame, and the factory that builds named controls from Resources/UI/Controls.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class UISystem
{
    private static List<UIControl> controls = new List<UIControl>();

    public static void Initialise()
    {
        controls.Clear();
    }

    /// <summary>
    /// The controls on screen, in the order they were added.
    /// </summary>
    public static UIControl[] GetAllControls()
    {
        return controls.ToArray();
    }

    public static void AddControl(UIControl control)
    {
        if (control != null && !controls.Contains(control))
        {
            controls.Add(control);
        }
    }

    public static void RemoveControl(UIControl0 control)
    {
        controls.Remove(control);
    }

    public static void RemoveAllControls()
    {
        controls.Clear();
    }

    public static UIControl0 CreateAndAddControl(string name)
    {
        UIControl0 control = UIControlFactory.Instance().CreateControl(name);
        AddControl(control);
        return control;
    }

    public static UIControl0 GetControlByName(string name)
    {
        foreach (UIControl c in controls)
        {
            if (c.id == name && c is UIControl0)
            {
                return (UIControl0)c;
            }
        }
        return null;
    }

    public static void RemoveControlByName(string name)
    {
        controls.Remove(GetControlByName(name));
    }

    /// <summary>
    /// Whether a button of that name was clicked.
    /// </summary>
    public static bool ButtonClicked(string name)
    {
        foreach (UIControl c in controls)
        {
            if (c.id == name && c is UIControl_Button && ((UIControl_Button)c).Clicked())
            {
                return true;
            }
        }
        return false;
    }

    public static void Update()
    {
        foreach (UIControl c in controls.ToArray())
        {
            c.UpdateInput();
        }
    }
}

/// <summary>
/// Each line of Resources/UI/Controls defines one control:
/// name|type|x|y|width|height|font size|texture|text, with \n for a line break in the text.
/// </summary>
public class UIControlFactory
{
    private static UIControlFactory instance;
    private Dictionary<string, string[]> definitions = new Dictionary<string, string[]>();

    public static UIControlFactory Instance()
    {
        if (instance == null)
        {
            instance = new UIControlFactory();
            TextAsset asset = Resources.Load("UI/Controls") as TextAsset;
            foreach (string line in asset.text.Split('\n'))
            {
                string[] fields = line.TrimEnd('\r').Split('|');
                if (fields.Length == 9 && !line.StartsWith("#"))
                {
                    instance.definitions[fields[0]] = fields;
                }
            }
        }
        return instance;
    }

    /// <summary>
    /// A new control of that name, or null with an error when none is defined.
    /// </summary>
    public UIControl0 CreateControl(string name)
    {
        string[] d;
        if (!this.definitions.TryGetValue(name, out d))
        {
            Debug.LogError("No UI control named " + name);
            return null;
        }
        UIControl0 control;
        switch (d[1])
        {
            case "TextureRegion": control = new UIControl_TextureRegion(); break;
            case "Button": control = new UIControl_Button(); break;
            case "Checkbox": control = new UIControl_Checkbox(); break;
            case "Text": control = new UIControl_Text(); break;
            case "TextWithBackground": control = new UIControl_TextWithBackground(); break;
            case "Scroller": control = new UIControl_Scroller(); break;
            default: control = new UIControl0(); break;
        }
        control.SetName(name);
        control.SetDimensions(new Rect(Number(d[2]), Number(d[3]), Number(d[4]), Number(d[5])));
        if (control is UIControl_TextureRegion)
        {
            ((UIControl_TextureRegion)control).SetTextureName(d[7]);
        }
        if (control is UIControl_Text)
        {
            ((UIControl_Text)control).SetFontSize((int)Number(d[6]));
            ((UIControl_Text)control).SetText(d[8].Replace("\\n", "\n"));
        }
        return control;
    }

    private static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
