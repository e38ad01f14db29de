/*
 * Builds five named controls from the factory once at startup and stretches the background to the
 * screen. Every frame it checks the add button: a click doubles a counter when the checkbox is
 * ticked and adds one otherwise, and the new value is shown in the level text. It also pulses the
 * button's alpha over time, then calls UISystem.Update to finish the frame.
 */
using UnityEngine;

public class UISystemDemo : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        UISystem.Initialise();
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Stats_Background"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Stats_ButtonAdd"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("MenuBar_MainMenuButton"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Heart_LevelText"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Demo_Checkbox"));
        // Update uses this reference without a null check, so the Stats_ButtonAdd control must
        // exist and be a UIControl_Button.
        m_AddButton = (UIControl_Button)UISystem.GetControlByName("Stats_ButtonAdd");

		UISystem.GetControlByName("Stats_Background").SetDimensions(new Rect(0.0f, 0.0f, Screen.width, Screen.height));
    }

    // Update is called once per frame
    void Update()
    {
        if (m_AddButton.Clicked())
        {
            UIControl_Text levelText = (UIControl_Text)UISystem.GetControlByName("Heart_LevelText");
            UIControl_Checkbox checkbox = (UIControl_Checkbox)UISystem.GetControlByName("Demo_Checkbox");
            if (checkbox != null && checkbox.IsChecked())
            {
                // Doubling starts from 0 and would stay at 0, so the counter must be raised to at
                // least 1 before the checkbox has any effect.
                m_Count = m_Count * 2;
            }
            else
            {
                ++m_Count;
            }
            levelText.SetText("" + m_Count);
        }

        time += Time.deltaTime;

        UIControl0 control = UISystem.GetControlByName("Stats_ButtonAdd");
        // The alpha is |cos(time)|: 1 at the start, 0 at about 1.57 seconds, and back to 1 every π
        // seconds.
        control.SetColour(new Color(1, 1, 0, Mathf.Abs(Mathf.Cos(time))));

        UISystem.Update();
    }

    float time = 0;
    int m_Count = 0;
    UIControl_Button m_AddButton = null;
}
