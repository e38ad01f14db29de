// Stand-in for the maker's old immediate UI library: pictures, texts, buttons, check boxes and the
// scroller. A button is pressed when the mouse button goes down over it and clicked when it is released
// over it after that press; a disabled or hidden control takes no input.
using System.Collections.Generic;
using UnityEngine;

public class UIControl_TextureRegion : UIControl0
{
    public string textureName;

    public void SetTextureName(string name)
    {
        this.textureName = name;
    }
}

public class UIControl_Text : UIControl0
{
    private string text = string.Empty;
    public int fontSize;
    public Color textColor = Color.white;
    /// <summary>
    /// With useYFade, the text fades out over yFadeDist pixels as it rises above yFadeCutoff.
    /// </summary>
    public bool useYFade;
    public int yFadeCutoff;
    public int yFadeDist;

    public void SetText(string text)
    {
        this.text = text;
    }

    public string GetText()
    {
        return this.text;
    }

    public void SetFontSize(int size)
    {
        this.fontSize = size;
    }

    public void SetTextColor(Color c)
    {
        this.textColor = c;
    }

    /// <summary>
    /// The text's opacity on screen, its fade included.
    /// </summary>
    public float GetAlpha()
    {
        float a = this.textColor.a;
        if (this.useYFade && this.yFadeDist > 0)
        {
            a *= Mathf.Clamp01(1f - (this.yFadeCutoff - this.ComputeFinalDimensions().y) / this.yFadeDist);
        }
        return a;
    }
}

public class UIControl_TextWithBackground : UIControl_Text
{
}

public class UIControl_Button : UIControl_TextureRegion
{
    /// <summary>
    /// How far the mouse may move while held before a press counts as a drag.
    /// </summary>
    private const float DragDistance = 10f;
    private bool disableOnDrag;
    private bool pressed;
    private bool pressedOnce;
    private bool held;
    private bool clicked;
    private Vector2 pressPoint;

    public void SetDisableOnDrag(bool disable)
    {
        this.disableOnDrag = disable;
    }

    public bool Clicked()
    {
        return this.clicked;
    }

    public bool IsPressed()
    {
        return this.held;
    }

    public bool IsPressedOnce()
    {
        return this.pressedOnce;
    }

    public override void UpdateInput()
    {
        Vector2 mouse = MousePoint();
        bool over = this.enabled && this.BranchVisible() && this.Collides(mouse);
        bool dragged = this.disableOnDrag && (mouse - this.pressPoint).magnitude > DragDistance;
        this.pressedOnce = false;
        this.clicked = false;
        if (Input.GetMouseButtonDown(0))
        {
            this.pressed = over;
            this.pressedOnce = over;
            this.pressPoint = mouse;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            this.clicked = this.pressed && over && !dragged;
            this.pressed = false;
        }
        else if (dragged)
        {
            this.pressed = false;
        }
        this.held = this.pressed && over && Input.GetMouseButton(0);
        if (this.clicked)
        {
            this.OnClicked();
        }
    }

    protected virtual void OnClicked()
    {
    }
}

public class UIControl_Checkbox : UIControl_Button
{
    private bool isChecked;

    public bool IsChecked()
    {
        return this.isChecked;
    }

    protected override void OnClicked()
    {
        this.isChecked = !this.isChecked;
    }
}

/// <summary>
/// Moves the controls given to it by the distance the mouse drags it, within its vertical
/// constraint, and on release snaps the distance to a whole number of items.
/// </summary>
public class UIControl_Scroller : UIControl0
{
    public Vector2 m_TotalScrolled = new Vector2(0, 0);
    private float snapTo;
    private bool constrained;
    private float minY;
    private float maxY;
    private bool dragging;
    private Vector2 lastMouse;

    public void AddControl(UIControl0 control)
    {
        control.scroller = this;
    }

    public void SetSnapTo(float snap)
    {
        this.snapTo = snap;
    }

    public void ConstrainVertically(float min, float max)
    {
        this.constrained = true;
        this.minY = min;
        this.maxY = max;
        this.DragElements(new Vector2(0, 0));
    }

    public Vector2 GetTotalScrolled()
    {
        return this.m_TotalScrolled;
    }

    public void DragElements(Vector2 offset)
    {
        this.m_TotalScrolled = this.m_TotalScrolled + offset;
        if (this.constrained)
        {
            this.m_TotalScrolled.x = 0;
            this.m_TotalScrolled.y = Mathf.Clamp(this.m_TotalScrolled.y, this.minY, this.maxY);
        }
    }

    public override void UpdateInput()
    {
        Vector2 mouse = MousePoint();
        if (Input.GetMouseButtonDown(0))
        {
            this.dragging = this.enabled && this.BranchVisible() && this.Collides(mouse);
        }
        else if (this.dragging && Input.GetMouseButton(0))
        {
            this.DragElements(new Vector2(0, mouse.y - this.lastMouse.y));
        }
        else if (this.dragging)
        {
            this.dragging = false;
            if (this.snapTo > 0)
            {
                float snapped = (float)System.Math.Round(this.m_TotalScrolled.y / this.snapTo) * this.snapTo;
                this.DragElements(new Vector2(0, snapped - this.m_TotalScrolled.y));
            }
        }
        this.lastMouse = mouse;
    }
}
