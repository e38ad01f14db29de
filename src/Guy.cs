using UnityEngine;

/// <summary>
/// The monster singing on the stage left of the fretboard. Its picture is tinted by the stage
/// lights, and each hit note makes it bounce once while it is performing. JumpGuy shares its picture.
/// </summary>
public class Guy
{
    private const float BOUNCE_TIME = 0.3f;
    private const float BOUNCE_HEIGHT = 0.05f;

    public int CurrentPerson = 0;
    public bool Going = false;

    protected UIControl_TextureRegion currentControl = null;
    private float bounceTimer = 0.0f;

    public void AddControl()
    {
        if (currentControl != null)
        {
            return;
        }

        string controlStr = "Character_" + CurrentPerson;
        currentControl = UIControlFactory.Instance().CreateControl(controlStr) as UIControl_TextureRegion;
        UISystem.AddControl(currentControl);
    }

    public void RemoveControl()
    {
        if (currentControl == null)
        {
            return;
        }

        UISystem.RemoveControl(currentControl);
        currentControl = null;
    }

    public void OnPressed()
    {
        bounceTimer = BOUNCE_TIME;
    }

    /// <summary>
    /// The bounce only plays while the guy is performing; once the run is over he stands still.
    /// </summary>
    public virtual void Update(float elapsed, Color colour)
    {
        if (!Going)
        {
            bounceTimer = 0.0f;
        }

        if (bounceTimer > 0.0f)
        {
            bounceTimer -= elapsed;
        }

        UpdateControl(colour);
    }

    /// <summary>
    /// The picture takes 60% of the stage's width, centred on it, and stands just above the life
    /// bar. The bounce rises and falls linearly, peaking halfway through at BOUNCE_HEIGHT of the
    /// screen height.
    /// </summary>
    public virtual void UpdateControl(Color colour)
    {
        if (currentControl == null)
        {
            return;
        }

        float stageWidth = game.GetFretboardStartX();
        float size = stageWidth * 0.6f;
        float bounce = 0.0f;

        if (bounceTimer > 0.0f)
        {
            float perc = bounceTimer / BOUNCE_TIME;
            bounce = (1.0f - Mathf.Abs(2.0f * perc - 1.0f)) * BOUNCE_HEIGHT * Screen.height;
        }

        Rect r = new Rect((stageWidth - size) / 2, Screen.height * 0.8f - size - bounce, size, size);
        currentControl.SetDimensions(r);
        currentControl.SetColour(colour);
    }
}
