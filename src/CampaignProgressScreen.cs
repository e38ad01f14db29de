/*
 * Runs the campaign level-select screen. On activation it frees unused assets and builds the
 * ProgressMenuRoot UI. It collects the consecutively numbered level buttons and enables them from
 * saved progress. It then switches adverts on or off by purchase history and app store and shows a
 * fullscreen advert. Each update reapplies the unlock rules and ignores clicks while a purchase is
 * pending. Deactivation removes the UI and frees assets again.
 */
using System.Collections.Generic;
using UnityEngine;
using Priralin;
public class CampaignProgressScreen : GameScreen
{
	public List<UIControl_ToggleButton> galaxyButtons;
	UIControl_Button goButton;
	
	public CampaignProgressScreen()
	{

	}
	
	public void AddControls() 
	{
		UIControl mainMenuRoot = Priralin.UISystem.CreateControl<UIControl>("ProgressMenuRoot");
		game.The.ui.Add<UIControl>(mainMenuRoot, true);
		int i = 1;
		galaxyButtons = new List<UIControl_ToggleButton>();
		// Buttons are gathered from level_1 upward, stopping at the first missing number. Buttons
		// after a gap in numbering are never collected.
		UIControl_ToggleButton b = game.The.ui.FindControl<UIControl_ToggleButton>("level_"+i, true);
		while(b!=null)
		{
			galaxyButtons.Add(b);
			i++;
			b = game.The.ui.FindControl<UIControl_ToggleButton>("level_"+i, true);
		}
		goButton = game.The.ui.FindControl<UIControl_Button>("beginbutton", true);
	}
	
	private void UpdateButtons() 
	{
		int available = PersistentData.GetInt("LevelsComplete")+1;
		int wormholes = PersistentData.GetInt("WormholesEntered");
		// Unlocks are capped at ten levels per wormhole entered plus ten. Example: 25 levels
		// complete and 1 wormhole gives min(20, 26) = 20, enabling level_1 to level_20.
		available = Mathf.Min(10*(wormholes+1), available);
		if(game.DEV_SETUP)
		{
			available = 1000;
		}
		
		for(int i=0; i<galaxyButtons.Count; i++) 
		{
			if(galaxyButtons[i]!=null)
			{
				bool enable = i < available;
				
				galaxyButtons[i].enabled = enable;
			}
		}
		
		// Wormhole N is enabled once 10·N levels are complete. With 25 completed the maximum is 2,
		// so wormholes 1 and 2 are on. The loop ends at the first missing wormhole id.
		int maxWormholeVisible = PersistentData.GetInt("LevelsComplete")/10;
		for(int i=1; game.The.ui.FindControl<UIControl>("wormhole_"+i, true)!=null; i++)
		{
			UIControl_Button wormholeButton = game.The.ui.FindControl<UIControl_Button>("wormhole_"+i, true);
			wormholeButton.enabled = i<=maxWormholeVisible;
		}
	}
	
	public void RemoveControls() 
	{
		game.The.ui.RemoveAll();
	}
	
	public void CheckButtonPresses()
	{
		if(InAppPurchaseManager.Get().CountPendingTransactions()!=0)
		{//we might be in the middle of a purchase so we dont want to handle clicks
			return;
		}

		if(goButton!=null && goButton.Clicked())
		{//---get chosen level
			for(int i=0; i<galaxyButtons.Count; i++) 
			{
				if(galaxyButtons[i].selected)
				{
				}
			}
		}
	}
	
	public override void OnActivate()
	{//cleanup 
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		AddControls();
		
		//--------update of button status
		UpdateButtons();
		//--------
		
		if(InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems()==0 && Middleware.GetAppStore()!=AppStore.Amazon)
		{//you can watch ads because you havent bought anything
			Adverts.disableAds = false;
		}
		else
		{//all ads are gone!
			Adverts.disableAds = true;
		}
			
		Adverts.ShowFullscreen(null);
	}
	
	public override void OnDeactivate()
	{//cleanup
		RemoveControls();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	public override void OnGUI()
	{
	}
	
	public override bool Update(float elapsed)
	{//check if we should progress
		
		UpdateButtons();
		//--------check for button presses---
		CheckButtonPresses();
		//-----
		
		//----debug
		if(Input.GetKeyDown(KeyCode.A))
		{
			// Debug keys: A adds a completed level and B a wormhole entry. Each refreshes the
			// buttons at once so the change shows in the same frame.
			PersistentData.SetInt("LevelsComplete", PersistentData.GetInt("LevelsComplete")+1);
			UpdateButtons();
		}
		if(Input.GetKeyDown(KeyCode.B))
		{
			PersistentData.SetInt("WormholesEntered", PersistentData.GetInt("WormholesEntered")+1);
			UpdateButtons();
		}
		//-----
		if(Input.GetKeyDown(KeyCode.Escape))
		{
	
		}
		
		return true;
	}
}
