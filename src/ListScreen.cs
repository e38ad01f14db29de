/*
 * Runs a character list screen with two modes chosen by isZoo. The zoo lists characters the player
 * owns so one can be played, and the shop lists unowned ones and sells them for coins kept in
 * PlayerPrefs. OnActivate loads the options from the StoreConfig JSON, adjusts and filters them,
 * and then RecreateUI builds every control from menuOptions and selectedCharacter. Update polls
 * button clicks each frame. Picking a character rebuilds the UI, while the action buttons set
 * switchScreen and gotoIAPScreen and then start a fade. When the fade ends, OnFadedOut reads those
 * flags to open the next screen or start the jump game.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

public class ListScreen : GameScreen
{
	// number of IAPS currently available on the store (dynamic pricing?)
	public int currentlyAvailableIAPs = 0;
	
	//Vars for moving elements
	public int selectedSong;
	/// <summary>
	/// Index of the character shown in the right pane, or -1 when none is picked. RecreateUI builds
	/// the detail pane only for values of zero or more, and OnFadedOut sends the player to the zoo
	/// while it is negative.
	/// </summary>
	public int selectedCharacter = -1;
	
	// The current menu options available
	public MenuOption[] menuOptions = null;

	public UIControl_Scroller leftScroller = null;
	public UIControl_Text ctrl_Coins = null;
	public UIControl0 topBox = null;
	public Color tintMain = Color.white;
	public Color tintTop = Color.white;
	
	/// <summary>
	/// Static, so the blink phase is shared by every instance and carries over between activations.
	/// It only grows, by the frame time, in UpdateArrows.
	/// </summary>
	static float timer = 0f;
	/// <summary>
	/// Set again by each RecreateUI from the option count. UpdateArrow clears it once the list has
	/// scrolled far enough, and after that the arrow is neither drawn nor updated.
	/// </summary>
	static bool hasLeftArrow = true;
	static bool hasRightArrow = true;

	/// <summary>
	/// Decides what OnFadedOut does: true moves to another screen, false starts the game with the
	/// selected character.
	/// </summary>
	public bool switchScreen = false;
	
	public override void OnActivate()
	{
		selectedCharacter = -1;
        currentlyAvailableIAPs = 0;
        menuOptions = null;
        // With no old scroller, the next RecreateUI has no scroll offset to copy, so the list
        // starts unscrolled.
        leftScroller = null;
		gotoIAPScreen = false;

		base.Init();
        UISystem.Initialise();
		
        // load the menu options from the saved config
        string menuOptsConfig = Content.LoadText("Config/StoreConfig");
        if (menuOptsConfig != null && menuOptsConfig.Length > 0) {
            menuOptions = JsonMapper.ToObject<MenuOption[]>( menuOptsConfig );
        }
		
		// On the Samsung store, costs are reduced step by step. A cost of 300 drops to 250 because
		// it is over 100, then to 150 because it is at least 250. A cost of 600 becomes 550, then
		// 450, then is capped at 350. Rarity is halved with integer division and capped at 10, so
		// 25 becomes 12 and then 10, and 5 becomes 2.
		if (Middleware.GetAppStore() == AppStore.SAMSUNG)
		{
			for (int i = 0; i < menuOptions.Length; i++) {
				if (menuOptions[i].cost > 100)
					menuOptions[i].cost -= 50;
				if (menuOptions[i].cost >= 250)
					menuOptions[i].cost -= 100;
				if (menuOptions[i].cost > 350)
					menuOptions[i].cost = 350;
				menuOptions[i].rarity /= 2;
				if (menuOptions[i].rarity > 10)
					menuOptions[i].rarity = 10;
			}
		}

        // On Android the "Restore Purchases" entry is also removed, alongside the same ownership
        // rule used below.
        if (Application.platform == RuntimePlatform.Android)
        {
            List<MenuOption> list = new List<MenuOption>();
            for (int i = 0; i < menuOptions.Length; i++)
            {
                if (menuOptions[i].name == "Restore Purchases") continue;
                
                if (menuOptions[i].characterIndex >= 0)
                {
                    bool okToDisplay = isZoo;
                    if (!PlayerPrefs.HasKey("Character_Owned"+menuOptions[i].characterIndex))
                        okToDisplay = !okToDisplay;
                    if (!okToDisplay)
                        continue;
                }
                list.Add(menuOptions[i]);
            }

            menuOptions = list.ToArray();
        }

        List<MenuOption> filteredMenuOptions = new List<MenuOption>();
        for (int i = 0; i < menuOptions.Length; i++)
        {
            // okToDisplay starts as isZoo and is flipped when the character has no Character_Owned
            // key. So the zoo keeps owned characters and the shop keeps unowned ones, while
            // options with a negative characterIndex pass through.
            if (menuOptions[i].characterIndex >= 0)
            {
                bool okToDisplay = isZoo;
                if (!PlayerPrefs.HasKey("Character_Owned" + menuOptions[i].characterIndex))
                    okToDisplay = !okToDisplay;
                if (!okToDisplay)
                    continue;
            }
            filteredMenuOptions.Add(menuOptions[i]);
        }

        menuOptions = filteredMenuOptions.ToArray();

        // make sure we load options ok
        if ( menuOptions == null ) {
            Debug.LogError( "Error loading menu options" );
        }

		// recheck the available iaps
        RecreateUI();
		
		// Each welcome or shop voice plays only while its PlayerPrefs flag is unset, and the flag
		// is set straight after. The background music is then moved toward volume 0.1 at 0.5 per
		// second.
		if (isZoo)
		{
			int voicePlayed = PlayerPrefs.GetInt("VoicePlayed_Welcome", 0);
			if (voicePlayed < 1)
			{
				SoundManager.The().PlayVoice(SoundManager.PART_WELCOME);
				PlayerPrefs.SetInt("VoicePlayed_Welcome", 1);
				SoundManager.The().ChangeVolume(0.1f, 0.5f);
			}
		}
		else
		{
			int voicePlayed = PlayerPrefs.GetInt("VoicePlayed_Shop", 0);
			if (voicePlayed < 1)
			{
				SoundManager.The().PlayVoice(SoundManager.PART_SHOP);
				PlayerPrefs.SetInt("VoicePlayed_Shop", 1);
				SoundManager.The().ChangeVolume(0.1f, 0.5f);
			}
		}
	}
	
	/// <summary>
	/// Logs the visit with the ABUser string appended to the event name. The fullscreen ad is shown
	/// only when nothing has been purchased and the store is not Samsung.
	/// </summary>
	public void ShowAdds()
	{
		Analytics.LogEvent("VisitedStore" + PlayerPrefs.GetString("ABUser"));
		if (InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems() == 0 && Middleware.GetAppStore() != AppStore.SAMSUNG)
			Adverts.ShowFullscreen("Store");
	}

    /// <summary>
    /// Drops the options and every control, so the next OnActivate must load and build everything
    /// again.
    /// </summary>
    public override void OnDeactivate()
    {
        menuOptions = null;
        UISystem.RemoveAllControls();
    }

    /// <summary>
    /// Rebuilds every control for the new resolution; RecreateUI copies the old scroller's offset
    /// so the list position is kept.
    /// </summary>
    public override void OnScreenResChanged()
    {
        RecreateUI();
    }

    public override bool Update(float elapsed)
    {
		// Each button branch returns at once, so at most one action is handled per frame, and the
		// option loop and arrows are skipped for that frame.
		if (UISystem.ButtonClicked("Store_MoreGames")) {
			Analytics.LogEvent("More Games");
			Adverts.ShowMoreApps();
            return true;
        }
		// Clearing switchScreen makes the fade end in the jump game, or in the zoo if no character
		// is selected.
		if (UISystem.ButtonClicked("Store_Button_Play") || UISystem.ButtonClicked("Store_Button_Go")) {
            switchScreen = false;
			FadeOut(0.5f, -1);
            return true;
        }
		// switchScreen is set without gotoIAPScreen, so OnFadedOut moves to the other mode.
		if (UISystem.ButtonClicked("Store_Button_Shop") || UISystem.ButtonClicked("Store_Button_Zoo")) {
            switchScreen = true;
			FadeOut(0.5f, -1);
            return true;
        }

		if (UISystem.ButtonClicked("Store_Button_Buy") && !PlayerPrefs.HasKey("Character_Owned" + selectedCharacter)) {
			// Ownership is saved before coins are deducted, so a second press during the fade-out
			// does not pay again. The cost comes from the last option matching the character, and
			// stays 0 if none matches. A missing coin total counts as 150.
			PlayerPrefs.SetInt("Character_Owned" + selectedCharacter, 1);
			SoundManager.The().PlaySFX(SoundManager.SFX_POSITIVE2,1, true, 0);
			int cost = 0;
			for (int i = 0; i < menuOptions.Length; i++) {
				if (menuOptions[i].characterIndex == selectedCharacter) {
					cost = menuOptions[i].cost;
				}
			}
			int currMoney = PlayerPrefs.GetInt("Total_Coins", 150);
			currMoney -= cost;
			PlayerPrefs.SetInt("Total_Coins", currMoney);
            switchScreen = true;
			FadeOut(0.5f, -1);
            return true;
        }

		// Built the same way as the ads button name in RecreateUI, with "_Shop" added outside the
		// zoo, so the click matches the control that was created.
		string buttonName = "Store_Button_Ads";
		if (!isZoo)
			buttonName += "_Shop";
		if (UISystem.ButtonClicked("Store_Button_GetMore") || UISystem.ButtonClicked(buttonName)) {
            gotoIAPScreen = true;
            switchScreen = true;
            FadeOut(0.5f, -1);
            return true;
        }

        // Trigger the options if they are clicked.
        for( int i = 0; menuOptions != null && i < menuOptions.Length; i++ ) {
            if( menuOptions[ i ].Clicked() ) {
				if (menuOptions[i].songIndex != -1) {
	                selectedSong = menuOptions[ i ].songIndex;
				}
				if (menuOptions[i].characterIndex != -1 && 
					menuOptions[i].characterIndex != selectedCharacter) {

					
					selectedCharacter = menuOptions[i].characterIndex;
					RecreateUI();
				}
            }
			
			// Highlight the selected character.
			menuOptions[ i ].Highlight(menuOptions[i].characterIndex == selectedCharacter);
        }

        // lastly update
        UpdateMenuOptions();
		UpdateArrows();
		
		
		// Escape shuts down the purchase manager before quitting the application.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			InAppPurchaseManager.Get().Shutdown();
			Application.Quit();
		}

        return base.Update(elapsed);
    }
	
	
    /// <summary>
    /// Frees all controls and unused assets, then branches on the flags Update set before the fade.
    /// The IAP screen takes priority; otherwise the zoo leads to the store and the store leads to
    /// the zoo. switchScreen is reset afterward.
    /// </summary>
    public override void OnFadedOut(int option)
    {
        UISystem.RemoveAllControls();
        // unload any unused assets
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        if (switchScreen)
        {
            if (gotoIAPScreen)
            {
                game.GoToIAPScreen(1);
            }
			else if (isZoo)
            {
				game.GoToStore(1);
	        }
            else
            {
                game.GoToZoo(1);
            }
            switchScreen = false;
        }
        else
        {
			// With no selected character there is nothing to play, so the player goes to the zoo
			// instead.
			if (selectedCharacter < 0) {
				game.GoToZoo(1);
				return;
			}			
            // The last option whose characterIndex matches supplies the song settings, name and
            // rarity. Without a match these stay a new SongConfig, "temp" and 0. selectedCharacter
            // is passed as both the first and last argument.
            SongConfig song = new SongConfig();
			string name = "temp";
			int rarity = 0;
			for (int i = 0; i < menuOptions.Length; i++) {
				if (menuOptions[i].characterIndex == selectedCharacter) {
					song = menuOptions[i].songConfig;
					name = menuOptions[i].name;
					rarity = menuOptions[i].rarity;
				}
			}
			Debug.Log(song);
			game.StartJumpGame(selectedCharacter, name, rarity, song, selectedCharacter);
        }
    }

	
    /// <summary>
    /// Price tags refresh only when the available item count differs from the last one seen. That
    /// count is reset to 0 on each activation, so no refresh happens while the store reports zero
    /// items. Every option is then updated each frame.
    /// </summary>
    private void UpdateMenuOptions()
    {

        // first, check the available purchases
        int availableIAPs = InAppPurchaseManager.Get().GetAvailableItemCount();
        if( availableIAPs != currentlyAvailableIAPs ) {
            for( int i = 0; i < menuOptions.Length; i++ ) {
                menuOptions[ i ].UpdatePriceTag(); 
            }
            currentlyAvailableIAPs = InAppPurchaseManager.Get().GetAvailableItemCount();
        }
		
        // now update all the items
        for( int i = 0; i < menuOptions.Length; i++ ) {
            menuOptions[ i ].Update();
        }

    }
	
    /// <summary>
    /// Removes every control and rebuilds the screen from menuOptions, selectedCharacter and the
    /// mode. Update calls it on each new selection and OnScreenResChanged calls it on resize. The
    /// old scroller is kept only so its scroll offset can be copied into the new one.
    /// </summary>
    private void RecreateUI()
    {
		int size = 0;
		UIControl_Scroller oldScroller = leftScroller;

        UISystem.RemoveAllControls();

        // Calc the UI scale and the screen detail scale.
        float scale = StoreUtil.ComputeUIScale();
        // Passed together with 0.0 to each ScaleUnifomlyToPixelsMinMax call below.
        float upperScaleBounds = 1.25f;
        float detailScale = Mathf.Clamp(scale, 0.5f, upperScaleBounds);

        // construct the ui
        topBox = UISystem.CreateAndAddControl("Store_Topbox");
        topBox.SetDimensions(new Rect(0, 0, Screen.width, 194f  * scale));
        topBox.SetColour(tintTop);
		UIControl0 logo;
		if (isZoo)
		{
			logo = UISystem.CreateAndAddControl("Zoo_Logo");
		}
		else 
		{
			logo = UISystem.CreateAndAddControl("Store_Logo");
		}
		// Sized to 1.7 times the top box height along Y, so the logo is taller than the box.
		logo.ScaleUnifomlyToPixels((int)(topBox.Height()*1.7f), UIControl0.Axis.Y);
		logo.Align(Alignment2D.Top | Alignment2D.HCentre);
		
		// ad more games button
		if (isZoo)
		{
			// Scaled to 1.25 times its size times scale, then centred vertically in the top box 10
			// px from the left edge. It is not created on the Samsung store.
			if (Middleware.GetAppStore() != AppStore.SAMSUNG)
			{
				UIControl0 MoreGamesButton = UISystem.CreateAndAddControl("Store_MoreGames");
				MoreGamesButton.SetDimensions(new Rect(10, 0, MoreGamesButton.GetDimensions().width * scale * 1.25f,
					MoreGamesButton.GetDimensions().height * scale * 1.25f));
				MoreGamesButton.SetDimensions(new Rect(10, (topBox.GetDimensions().height - MoreGamesButton.GetDimensions().height) / 2f,
					MoreGamesButton.GetDimensions().width, MoreGamesButton.GetDimensions().height));
			}
			
			
			// The trainer rating label exists only while no character is selected.
			if (selectedCharacter < 0)
			{
				
				// The font grows with screen width: 480 px gives 36 and 1024 px gives 36 + 37 =
				// 73.
				size = (int)(36 + ((Screen.width - 480) / 544.0f) * 37.0f);
				UIControl_Text totalCoins = UIControlFactory.Instance().CreateControl("Store_TotalCoins") as UIControl_Text;
				UISystem.AddControl(totalCoins);
				totalCoins.SetPos(Screen.width * 0.75f, Screen.height * 0.85f);
	        	totalCoins.SetFontSize(size);
				int rating = game.The.GetZooRating();
				string amountText = "Trainer Rating: " + rating;
	        	totalCoins.SetText(amountText);
				ctrl_Coins = totalCoins;
			}
		}
		else
		{
			// A width of 480 px gives 26 and 1024 px gives 66. A missing Total_Coins counts as
			// 150, the same default Update uses when buying.
			size = (int)(26 + ((Screen.width - 480.0f) / 544.0f) * 40.0f);
			UIControl_Text totalCoins = UIControlFactory.Instance().CreateControl("Store_TotalCoins") as UIControl_Text;
			UISystem.AddControl(totalCoins);
			totalCoins.SetPos(topBox.GetDimensions().height * 1.4f + Screen.width * 0.05f, Screen.height * 0.1f);
        	totalCoins.SetFontSize(size);
			int money = PlayerPrefs.GetInt("Total_Coins", 150);
			string amountText = "Coins: " + money;
        	totalCoins.SetText(amountText);
			ctrl_Coins = totalCoins;
			
			// A square coin icon, 0.7 of the top box height, inset by 0.1 of that height.
			UIControl0 coins = UISystem.CreateAndAddControl("Store_Coins");
			coins.SetDimensions(new Rect(
				topBox.GetDimensions().height * 0.1f,
				topBox.GetDimensions().height * 0.1f,
				topBox.GetDimensions().height * 0.7f,
				topBox.GetDimensions().height * 0.7f));
		}
		
		float xPos = 0;
		
		// make the side button pane
		UIControl0 rightBG = UISystem.CreateAndAddControl("Store_Right_Background");
		// Screen.width / 4 * 2 uses integer division, so a width of 1025 gives a pane that starts
		// at 512 and is 512 wide. The scroller and the hint use the same split.
		rightBG.SetDimensions(new Rect(Screen.width / 4 * 2, topBox.GetDimensions().height, Screen.width / 4 * 2, Screen.height - topBox.GetDimensions().height));
		rightBG.SetColour(tintMain);

        // top text 1
		if (selectedCharacter >= 0)
		{
			// The last matching option supplies the icon, cost, description and rarity; with no
			// match they stay empty or zero.
			int charCost = 0;
			string charIconName = string.Empty;
			string charDescription = string.Empty;
			int charRarity = 0;
			for (int i = 0; i < menuOptions.Length; i++) {
				if (menuOptions[i].characterIndex == selectedCharacter) {
					charIconName = menuOptions[i].iconPath;
					charCost = menuOptions[i].cost;
					charDescription = game.AddLineBreaks(menuOptions[i].description);
					charRarity = menuOptions[i].rarity;
				}
			}
			
			// A width of 480 px gives size 20 and 1024 px gives 40.
			size = (int)(20 + ((Screen.width - 480.0f) / 544.0f) * 20.0f);
			UIControl_Text txt =  UIControlFactory.Instance().CreateControl("Store_TextRight1") as UIControl_Text;
	        UISystem.AddControl(txt);
	        txt.SetPos(Screen.width * 0.875f, topBox.GetDimensions().height + rightBG.Height() * 0.12f);
	        txt.SetFontSize(size);
	        // In zoo mode this text is replaced by the best distance; the shop keeps it.
	        txt.SetText("Waiting For\n An Owner");
			
			
			// The level defaults to 1. In zoo mode it is compared with rarity: at or above rarity
			// the screen shows Go and "Gold Star Awarded!", otherwise Play and the level still
			// needed.
			int currLevel = PlayerPrefs.GetInt("CharacterLevel_" + selectedCharacter, 1);
			UIControl_Text txt2 =  UIControlFactory.Instance().CreateControl("Store_TextRight2") as UIControl_Text;
	        UISystem.AddControl(txt2);
	        txt2.SetPos(Screen.width * 0.875f, topBox.GetDimensions().height + rightBG.Height() * 0.29f);
	        txt2.SetFontSize(size);
			
			UIControl_Text txt3 =  UIControlFactory.Instance().CreateControl("Store_TextRight3") as UIControl_Text;
	        UISystem.AddControl(txt3);
	        txt3.SetPos(Screen.width * 0.875f, topBox.GetDimensions().height + rightBG.Height() * 0.47f);
	        txt3.SetFontSize(size);
	        txt3.SetText("Feeling: " + game.GetMood(selectedCharacter));
			
			
			UIControl_Text txtD =  UIControlFactory.Instance().CreateControl("Store_TextRightDesc") as UIControl_Text;
	        UISystem.AddControl(txtD);
	        txtD.SetPos(Screen.width * 0.75f, topBox.GetDimensions().height + rightBG.Height() * 0.62f);
	        txtD.SetFontSize(size);
	        txtD.SetText(charDescription);
			
			
			// buy button
			UIControl0 actionButton = null;
			bool showAds = false;
			if (isZoo) {
				if (currLevel >= charRarity)
				{
					actionButton = UISystem.CreateAndAddControl("Store_Button_Go");
				}
				else
				{
					actionButton = UISystem.CreateAndAddControl("Store_Button_Play");
				}
				float bestDist = PlayerPrefs.GetFloat("BestCharDist_" + selectedCharacter, 0f);
				int bestDistance = (int)bestDist;
				string bestText = "Best: " + bestDistance;
				txt.SetText(bestText);
				string starText = string.Empty;
				if (currLevel >= charRarity)
					starText = "Gold Star\n Awarded!";
				else
					starText = "Gold Star\nAt Level " + charRarity;
				txt2.SetText(starText);
			} else {
				int currMoney = PlayerPrefs.GetInt("Total_Coins", 150);
				// Buy appears when the coins (default 150) cover the cost. Otherwise GetMore
				// appears, or SaveUp on the Samsung store.
				if (currMoney >= charCost)
				{
		        	actionButton = UISystem.CreateAndAddControl("Store_Button_Buy");
				}
				else if (Middleware.GetAppStore() != AppStore.SAMSUNG)
				{
		        	actionButton = UISystem.CreateAndAddControl("Store_Button_GetMore");
				}
				else
				{
		        	actionButton = UISystem.CreateAndAddControl("Store_Button_SaveUp");
				}
				txt2.SetText("Rarity:" + charRarity);
			}
			// Scaled to 22% of the screen width along X and placed in the bottom-right corner with
			// 2% margins.
			actionButton.ScaleUnifomlyToPixelsMinMax((int)(Screen.width * 0.22f), UIControl0.Axis.X, 0.0f, upperScaleBounds);
			xPos = Screen.width * 0.98f - actionButton.Width();
        	actionButton.SetPos(xPos, Screen.height * 0.98f - actionButton.Height());


			// is ads out?
			string buttonName = "Store_Button_GetMore";
			// The ads button is shown only when nothing has been purchased and the store is not
			// Samsung. It is placed at 52% of the width, on the same row as the action button.
			if (InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems() == 0 && Middleware.GetAppStore() != AppStore.SAMSUNG)
			{
				buttonName = "Store_Button_Ads";
				if (!isZoo)
					buttonName = buttonName + "_Shop";
				showAds = true;
			}
			
			if (showAds)
			{
				UIControl0 btnAds = UISystem.CreateAndAddControl(buttonName);
				btnAds.ScaleUnifomlyToPixelsMinMax((int)(Screen.width * 0.22f), UIControl0.Axis.X, 0.0f, upperScaleBounds);
				xPos = Screen.width * 0.52f;
	        	btnAds.SetPos(xPos, Screen.height * 0.98f - btnAds.Height());
			}


			// icon graphic
			UIControl_TextureRegion pic =  UIControlFactory.Instance().CreateControl("Store_Icon") as UIControl_TextureRegion;
	        pic.SetTextureName(charIconName);
	        UISystem.AddControl(pic);
	        pic.ScaleUnifomlyToPixels((int)(rightBG.Height() * 0.5f), UIControl0.Axis.Y);
	        // The icon is sized to half the pane height and attached as a child of the right
	        // background.
	        rightBG.AddChild(pic);
		}
		
		UIControl0 switchButton = null;
		
		if (isZoo)
		{
	        switchButton = UISystem.CreateAndAddControl("Store_Button_Shop");// add on top
		}
		else
		{
			switchButton = UISystem.CreateAndAddControl("Store_Button_Zoo");
		}
		// Scaled to 90% of the top box height, then placed at the right edge and centred
		// vertically in the top box.
		switchButton.ScaleUnifomlyToPixelsMinMax((int)(topBox.Height()*0.9f), UIControl0.Axis.Y, 0.0f, upperScaleBounds);
		xPos = (Screen.width ) - switchButton.Width();
        switchButton.SetPos(xPos, (topBox.Height() - switchButton.Height()) / 2f);

	

        // construct the ui
        leftScroller = UISystem.CreateAndAddControl("Store_Scroller") as UIControl_Scroller;
		// The scroller fills the left half of the screen below the top box.
		leftScroller.SetDimensions(new Rect(0, topBox.GetDimensions().height, Screen.width / 4 * 2, Screen.height - topBox.GetDimensions().height));

		float yPos = topBox.Height();
		float yPosRight = topBox.Height();

		float dist = 0;
        // now dynamically build the items out of the "config"
        for( int i = 0; i < menuOptions.Length; i++ ) {
        
            MenuOption current = menuOptions[ i ];
        
            if( current.name == null || current.name.Length == 0 ) {
                Debug.LogError( "Invalid menu option name!" );
                continue;
            }

			// Each option is placed at the running y of its column. Column 0 uses yPos and every
			// other column uses yPosRight, and both start at the top box height.
			current.CreateUI((current.column == 0) ? yPos : yPosRight, leftScroller, topBox.GetDimensions().height + 3, !isZoo);
            if( current.column == 0 ) {
				yPos += current.Height();
			} else {
				yPosRight += current.Height();
			}
			// Both dist and the snap spacing end up as the height of the last valid option.
			dist = current.Height();
            leftScroller.SetSnapTo( current.Height());

        }
		
		// Sets the lower scroll limit. With five column-0 options of 100 px, yPos is top + 500 and
		// dist is 100, giving -400, so the list can scroll until the last item reaches the top
		// box.
		leftScroller.ConstrainVertically(-yPos + dist + topBox.Height(), 0);
		// Copying the old offset keeps the list where it was before the rebuild.
		if (oldScroller != null)
			leftScroller.DragElements(oldScroller.m_TotalScrolled);
		
		// The hint fills the right pane only when options exist and none is selected.
		if (menuOptions.Length > 0 && selectedCharacter < 0)
		{
			UIControl0 hint = UISystem.CreateAndAddControl("Store_Hint_Select");
			hint.SetDimensions(new Rect(Screen.width / 4 * 2, topBox.GetDimensions().height, Screen.width / 4 * 2, Screen.height - topBox.GetDimensions().height));
		}
		
		// Called after all the other controls have been added.
		AddSpecificOverlays();
		
		// With fewer than three options the scroll arrow is not shown.
		if (menuOptions.Length < 3)
		{
            hasLeftArrow = false;
		}
		else
		{
            hasLeftArrow = true;
		}
	}
	
	public virtual void AddSpecificOverlays()
	{
		
	}
	
	private void UpdateArrows()
	{
        if (hasLeftArrow)
        {
            UpdateArrow(leftScroller, "Store_Arrow_Left", true, ref hasLeftArrow, timer);
        }
		
		
		timer += Time.deltaTime;
	}
	
	/// <summary>
	/// Once the list has scrolled past half the screen height, the arrow is removed for good; for
	/// example, at 800 px high the limit is 160000, which is 400 px of scroll. If the arrow is
	/// missing, it is created at the bottom centre and then moved 10 px in from the left or right
	/// edge.
	/// </summary>
	private void UpdateArrow(UIControl_Scroller scroller, string controlName, bool leftAligned, ref bool updateIt, float alpha)
	{
		if (!updateIt)
			return;
        Vector2 scrolled = scroller.GetTotalScrolled();
        if (scrolled.sqrMagnitude > Screen.height * Screen.height / 4)
        {
            UISystem.RemoveControlByName(controlName);
            updateIt = false;
            return;
        }
		
        UIControl0 arrow = UISystem.GetControlByName(controlName);
		if (arrow == null)
		{
            arrow = UIControlFactory.Instance().CreateControl("Store_Arrow");
			arrow.SetName(controlName);
        	arrow.ScaleUnifomlyToPixels((int)(Screen.height * 0.08f), UIControl0.Axis.Y);
			arrow.Align(Alignment2D.Bottom | Alignment2D.HCentre);
			UISystem.AddControl(arrow);
			
			if (leftAligned)
			{
				arrow.SetPos(10, arrow.GetPos().y);
			}
			else
			{
				arrow.SetPos(Screen.width - arrow.Width() - 10, arrow.GetPos().y);
			}
		}
		
		if (arrow != null)
		{
			// The arrow is visible while the fractional part of timer is above 0.6, which is 0.4 s
			// of every second.
			arrow.SetVisible(timer % 1.0f > 0.6f);
		}
	}
}
