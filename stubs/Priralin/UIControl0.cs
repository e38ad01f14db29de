// Stand-in for the maker's old immediate UI library: the control with a size, colour and children,
// which UIControlFactory builds from the definitions in Resources/UI.
using System.Collections.Generic;
using UnityEngine;

[System.Flags]
public enum Alignment2D
{
    Left = 1,
    HCentre = 2,
    Right = 4,
    Top = 8,
    VCentre = 16,
    Bottom = 32
}

public class UIControl0 : UIControl
{
    public Color colour = Color.white;
    public float zOffset;
    public float rotation;
    public Vector2 uvMin = new Vector2(0, 0);
    public Vector2 uvMax = new Vector2(1, 1);
    protected List<UIControl0> children = new List<UIControl0>();
    /// <summary>
    /// The scroller that moves this control, if any.
    /// </summary>
    public UIControl_Scroller scroller;

    public Rect GetDimensions()
    {
        return this.m_Rect;
    }

    public void SetDimensions(Rect r)
    {
        this.m_Rect = r;
    }

    public float Width()
    {
        return this.m_Rect.width;
    }

    public float Height()
    {
        return this.m_Rect.height;
    }

    public void SetWidth(float w)
    {
        this.m_Rect.width = w;
    }

    public void SetHeight(float h)
    {
        this.m_Rect.height = h;
    }

    /// <summary>
    /// As ScaleUnifomlyToPixels, with the scale kept between min and max.
    /// </summary>
    public void ScaleUnifomlyToPixelsMinMax(int px, Axis axis, float min, float max)
    {
        float size = axis == Axis.X ? this.m_Rect.width : this.m_Rect.height;
        if (size > 0)
        {
            this.Scale(Mathf.Clamp(px / size, min, max));
        }
    }

    /// <summary>
    /// Places the control within its parent, or within the screen when it has none.
    /// </summary>
    public void Align(Alignment2D alignment)
    {
        float w = Screen.width;
        float h = Screen.height;
        if (this.parent != null)
        {
            Rect p = this.parent.ComputeFinalDimensions();
            w = p.width;
            h = p.height;
        }
        if ((alignment & Alignment2D.Left) != 0) { this.m_Rect.x = 0; }
        if ((alignment & Alignment2D.HCentre) != 0) { this.m_Rect.x = (w - this.m_Rect.width) / 2; }
        if ((alignment & Alignment2D.Right) != 0) { this.m_Rect.x = w - this.m_Rect.width; }
        if ((alignment & Alignment2D.Top) != 0) { this.m_Rect.y = 0; }
        if ((alignment & Alignment2D.VCentre) != 0) { this.m_Rect.y = (h - this.m_Rect.height) / 2; }
        if ((alignment & Alignment2D.Bottom) != 0) { this.m_Rect.y = h - this.m_Rect.height; }
    }

    public void Move(Vector2 offset)
    {
        this.m_Rect.x += offset.x;
        this.m_Rect.y += offset.y;
    }

    public void AddChild(UIControl0 child)
    {
        child.parent = this;
        this.children.Add(child);
    }

    public void RemoveChild(UIControl0 child)
    {
        this.children.Remove(child);
        child.parent = null;
    }

    public UIControl0 GetParent()
    {
        return this.parent as UIControl0;
    }

    /// <summary>
    /// The child, or a child's child, of that name.
    /// </summary>
    public UIControl0 FindControl(string name)
    {
        foreach (UIControl0 c in this.children)
        {
            UIControl0 found = c.id == name ? c : c.FindControl(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public override Rect ComputeFinalDimensions()
    {
        Rect r = base.ComputeFinalDimensions();
        if (this.scroller != null)
        {
            r.x += this.scroller.m_TotalScrolled.x;
            r.y += this.scroller.m_TotalScrolled.y;
        }
        return r;
    }

    public void SetColour(Color c)
    {
        this.colour = c;
    }

    public void SetVisible(bool v)
    {
        this.visible = v;
    }

    public void SetName(string name)
    {
        this.id = name;
    }

    public void SetZOffset(float z)
    {
        this.zOffset = z;
    }

    public void SetUVs(Vector2 min, Vector2 max)
    {
        this.uvMin = min;
        this.uvMax = max;
    }

    public void SetRotation(float r)
    {
        this.rotation = r;
    }
}
