// Stand-in for the maker's UI library: the root of every control of both of its UI systems, the old
// immediate one (UIControl0 and the UIControl_ classes) and the config-built one (namespace Priralin).
// Positions are pixels from the top left, relative to the parent.
using UnityEngine;

public class UIControl
{
    public enum Axis { X, Y, HORIZONTAL = X, VERTICAL = Y, Height = Y }

    public string id;
    public bool visible = true;
    public bool enabled = true;
    public UIControl parent;
    protected internal Rect m_Rect;

    /// <summary>
    /// True when this control and every parent above it are visible.
    /// </summary>
    public bool BranchVisible()
    {
        return this.visible && (this.parent == null || this.parent.BranchVisible());
    }

    /// <summary>
    /// The nearest parent of type T, with the given id unless that is null.
    /// </summary>
    public T FindParent<T>(string id)
    {
        for (UIControl p = this.parent; p != null; p = p.parent)
        {
            if (p is T && (id == null || p.id == id))
            {
                return (T)(object)p;
            }
        }
        return default(T);
    }

    public Vector2 GetPos()
    {
        return new Vector2(this.m_Rect.x, this.m_Rect.y);
    }

    public void SetPos(float x, float y)
    {
        this.m_Rect.x = x;
        this.m_Rect.y = y;
    }

    /// <summary>
    /// Scales width and height alike so that the given axis is px long.
    /// </summary>
    public void ScaleUnifomlyToPixels(int px, Axis axis)
    {
        float size = axis == Axis.X ? this.m_Rect.width : this.m_Rect.height;
        if (size > 0)
        {
            this.Scale(px / size);
        }
    }

    protected void Scale(float scale)
    {
        this.m_Rect.width *= scale;
        this.m_Rect.height *= scale;
    }

    /// <summary>
    /// The rectangle on screen: the parent's position added to this one's.
    /// </summary>
    public virtual Rect ComputeFinalDimensions()
    {
        Rect r = this.m_Rect;
        if (this.parent != null)
        {
            Rect p = this.parent.ComputeFinalDimensions();
            r.x += p.x;
            r.y += p.y;
        }
        return r;
    }

    /// <summary>
    /// Whether the mouse, in pixels from the top left, is over the control on screen.
    /// </summary>
    public virtual bool Collides(Vector2 point)
    {
        return this.ComputeFinalDimensions().Contains(point);
    }

    /// <summary>
    /// Called once a frame by the UI system that holds the control, to take the mouse's input.
    /// </summary>
    public virtual void UpdateInput()
    {
    }

    protected static Vector2 MousePoint()
    {
        Vector3 m = Input.mousePosition;
        return new Vector2(m.x, Screen.height - m.y);
    }
}
