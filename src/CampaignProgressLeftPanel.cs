/*
 * Drives the side panel of the campaign progress menu. On the first update it collects the toggle
 * buttons under the ProgressMenuRoot ancestor and the panel's labels. It also gives each of those
 * buttons a hit test that ignores the begin button. Each later update looks for a newly selected
 * level button, parses its level number and copies that button's label text into the title. The
 * panel is shown only while a button is selected.
 */
using System.Collections.Generic;
using UnityEngine;
using Priralin;
public class CampaignProgressLeftPanel : UIControlHandler {

	private UIControl_ToggleButton[] allButtons = null;
	private UIControl_ToggleButton selectedButton = null;
	private UIControl_Label titleLabel;
	private UIControl_Label gridDisplay0;
	private UIControl_Label gridDisplay1;
	private UIControl_Label gridDisplay2;
	private UIControl_Button beginButton;
	
	private bool firstUpdate = true;
	
	public override bool Update()
	{
		if(firstUpdate)
		{
			Init();
			firstUpdate = false;
		}
		
		//---check for change in button state
		for(int i=0; i<allButtons.Length; i++)
		{
			// This reacts only to a change of selection. A button that stays selected matches
			// selectedButton and is skipped on later frames.
			if(allButtons[i].selected && selectedButton!=allButtons[i])
			{
				selectedButton = allButtons[i];
				string num = selectedButton.id;
				// This expects ids of the form "level_N": "level_7" leaves "7", which parses to 7.
				// A non-numeric suffix fails TryParse and logs the error.
				num = num.Substring("level_".Length);
				int level;
				if(int.TryParse(num, out level))
				{
					UIControl_Label label = selectedButton.FindControl<UIControl_Label>(true);
					if(label!=null)
					{
						UpdatePanelWithLevelInfo(level, label.text);
						continue;
					}
					else
					{
						Debug.Log("Error updating left panel!");
					}
				}
				else
				{
					Debug.Log("Error updating left panel!");
				}
			}
		}
		
		// Keeps the panel hidden until some level button has been selected at least once.
		if(owner.visible && selectedButton==null)
		{
			owner.visible = false;
		}
		else if(selectedButton!=null && !owner.visible)
		{
			owner.visible = true;
		}
		
		return true;
	}
	
	private void Init()
	{
		allButtons = CreateAllButtonsArray();
		//---get controls
		UIControl_Container container = owner as UIControl_Container;
		if(container!=null)
		{
			titleLabel = container.FindControl<UIControl_Label>("LevelTitle", true);
			gridDisplay0 = container.FindControl<UIControl_Label>("GridDisplay0", true);
			gridDisplay1 = container.FindControl<UIControl_Label>("GridDisplay1", true);
			gridDisplay2 = container.FindControl<UIControl_Label>("GridDisplay2", true);
			if(gridDisplay0!=null) {gridDisplay0.Realign();}
			if(gridDisplay1!=null) {gridDisplay1.Realign();}
			if(gridDisplay2!=null) {gridDisplay2.Realign();}
			beginButton = container.FindControl<UIControl_Button>("beginbutton", true);
		}

		foreach(UIControl_Container c in allButtons)
		{
			c.customCollideFunc = new UIControl_Container.CollideFunc(PlanetButtonCollideFunc);
		}
	}
	
	/// <summary>
	/// Hit test for the level buttons. A point inside the begin button is rejected, so clicking
	/// begin never selects a level. Any other point uses the default test for the button itself.
	/// </summary>
	private bool PlanetButtonCollideFunc(UIControl control, Vector2 point)
	{
		if(UIControl_Container.DefaultCollideFunc(beginButton, point)) //why does this guy register as having been clicked when i clicked the begin button?!!
		{
			return false;
		}
		return UIControl_Container.DefaultCollideFunc(control, point);
	}
	
	private UIControl_ToggleButton[] CreateAllButtonsArray()
	{//---gotta go down in the heirarchy to find the level containers-----------
		//--2. gotta go up one to get root---
		UIControl_Container container = owner.FindParent<UIControl_Container>("ProgressMenuRoot");
		if(container!=null)
		{
			List<UIControl_ToggleButton> buttons = container.FindControls<UIControl_ToggleButton>(null, true);
			if(buttons!=null)
			{
				return buttons.ToArray();
			}
		}
		return null;
	}
	
	private void UpdatePanelWithLevelInfo(int level, string titleFromXml)
	{
		if(titleLabel!=null) {titleLabel.text = titleFromXml;}
	}
}
