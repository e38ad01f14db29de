/*
 * Supports the end-of-round screens. Collectable tracks one on-screen pickup that scrolls with the
 * jump screen's offset. After StartMoving, a pickup either flies toward a slot at the top of the
 * screen or shrinks in place. CompetitionScreen handles the result popup buttons and awards coins
 * through checks that each show one popup and record the payment in PlayerPrefs. Calling
 * CheckBaseCoinPopups repeatedly therefore works through pending rewards one popup at a time until
 * it returns false. OnFadedOut then discards the popup.
 */
using UnityEngine;
using System;
using Priralin;

public class Collectable
{
	public UIControl_TextureRegion currentControl;
	public Vector2 position;
	/// <summary>
	/// Values below zero mean a static pickup whose position is in scrolling normalised units.
	/// StartMoving converts position to pixels and sets the type.
	/// </summary>
	public int moveType = -1;
	public float accel = 0.0006f;
	public float maxSpeed = 0.03f;
	/// <summary>
	/// -1000 means no timer is running; Update only counts down a timer that is zero or above.
	/// </summary>
	public float time = -1000;

	public Vector2 aimPos;
	public float width;
	public float depthPerc;
	public GameScreen calbackScreen;
	public int typeIdx;

	public bool finshedMoving = false;
	
	public float speed;

	public Collectable(int idx, GameScreen call)
	{
		typeIdx = idx;
		calbackScreen = call;
	}

	public void Reset()
	{
		moveType = -1;
		finshedMoving = false;
		speed = 0;
		accel = 0.0006f;
		maxSpeed = 0.03f;
		time = -1000;
	}

	/// <summary>
	/// A running timer stops counting once it drops below zero, so it lands in this window. The
	/// default -1000 never does.
	/// </summary>
	public bool TimeRemove()
	{
		if (time > -100 && time < 0)
			return true;
		return false;
	}

	public Vector2 CentrePos()
	{
		// Half the width right and half the height down from the top left.
		return new Vector2(position.x + width * 0.5f, position.y - width * depthPerc * 0.5f);
	}

	public void AddControl()
	{
		if (currentControl != null)
			return;

		string controlStr = "Collectable_" + typeIdx;
		currentControl = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl(controlStr);
		UISystem.AddControl(currentControl);
	}

	public void RemoveControl()
	{
		if (currentControl == null)
			return;

		UISystem.RemoveControl(currentControl);
		currentControl = null;
	}

	public void StartMoving(int type)
	{
		float offset = game.jumpScreen.PosOffset();
		float yOffset = 0;
		float x = (position.x - offset);
		// Converts to pixels: x is taken relative to the scroll offset, and y is flipped so it is
		// measured from the top. Example: (1.3, 0.2) with offset 1.0 on 800×480 gives (240, 384).
		position = new Vector2(x*Screen.width, (1 - (position.y-yOffset)) * Screen.height);
		moveType = type;

		// Types above 100 aim at their own position, so they only shrink. Lower types fly to x =
		// (0.65 - 0.08·type) of the width, 2% down from the top: type 2 aims at 0.49 of the width.
		if (moveType > 100)
			aimPos = position;
		else
			aimPos = new Vector2(Screen.width * (0.65f - 0.08f * moveType), Screen.height * 0.02f);
	}

	public void UpdateControl(Color tint)
	{
		if (moveType < 0)
		{		
			float offset = game.jumpScreen.PosOffset();
			float yOffset = 0;
			float x = (position.x - offset);
			
			// A static pickup drops its control once it scrolls past the right edge or fully off
			// the left edge. It re-creates the control when it comes back into view.
			if (x > 1.0f || x < -width)
			{
				RemoveControl();
				return;
			}

			AddControl();			

			float w = width * Screen.width;
			Rect r = new Rect(x * Screen.width, (1 - (position.y-yOffset))*Screen.height, w, w * depthPerc);
			currentControl.SetDimensions(r);
			currentControl.SetColour(tint);
		}
		else
		{
			AddControl();

			if (moveType > 100)
			{
				// Shrinks by 0.007 of the screen width per call, then stops at 0.007 and flags
				// itself finished.
				width -= 0.007f;

				if (width < 0.007f)
				{
					width = 0.007f;
					finshedMoving = true;
				}
			}

			float w = width * Screen.width;

			Vector2 newv = aimPos - position;
			float newvMag = newv.magnitude;
			// Speed grows by accel each call up to maxSpeed, both as fractions of the screen
			// width. When the remaining distance is shorter than one step, the step is cut to land
			// exactly on the target, and types below 100 finish there.
			speed += accel;
			if (speed > maxSpeed)
				speed = maxSpeed;

			float speedMult = speed * Screen.width;
			if (newvMag < speedMult)
			{
				if (moveType < 100)
					finshedMoving = true;
				speedMult = newvMag;
			}

			// At the target the difference is zero and Normalize leaves it zero, so the pickup
			// stays put.
			newv.Normalize();
			position += newv * speedMult;

			Rect r = new Rect(position.x, position.y, w, w * depthPerc);
			currentControl.SetColour(tint);
			currentControl.SetDimensions(r);
		}
	}

	public void Update(float elapsed, Color tint)
	{
		if (time >= 0)
		{
			time -= elapsed;
			// During the last 4 seconds the control blinks: it is visible for the first 0.1 s of
			// each 0.2 s period.
			if (time < 4 && currentControl != null)
			{						
				float tick = time % 0.2f;
				
				currentControl.SetVisible(tick < 0.1f);
			}				
			else if (currentControl != null)
			{
				currentControl.SetVisible(true);
			}
		}	

		UpdateControl(tint);
	}
}

public class CompetitionScreen : GameScreen 
{
	public float goScore;
	public RetryPopup retryPopup;
	public string charName;
	public bool bLastHighscore;
	public bool bAgain;
	public SongConfig thisConfig;
	public bool bJump;
	public int rarity;
	public int xp;
	public int charIdx;
	public bool sellShown;

	public CompetitionScreen() { retryPopup = null; bJump = false; }

	static string DoubleDigitStr(int unit)
	{
		if (unit < 10)
			return "0" + unit;
		else
			return "" + unit;		
	}

	public static string FormatTime(float timeSeconds)
	{		
		if (timeSeconds <= 0)
			return "--:--";
		
		// Example: 3725 s gives minutes (3725 % 3600)/60 = 2 and seconds 5, so "02:05". Whole
		// hours are dropped, and zero or negative input shows "--:--".
		int minutes = ((int)timeSeconds % 3600) / 60;
		int seconds = ((int)timeSeconds % 60);
		
		return DoubleDigitStr(minutes) + ":" + DoubleDigitStr(seconds);
	}

	virtual public bool CheckCoinPopups()
	{		
		return false;
	}

	public override void AgainPressed() 
	{		
		bAgain = true;

		if(!CheckCoinPopups())
			FadeOut(0.5f, -1);
	}

	public override void ContinuePressed(bool sell) 
	{		
		// Selling skips the coin checks. The background music changes only when the player isn't
		// replaying.
		if (sell)
		{				
			if(!bAgain)
				game.PlayNextBackground(game.MUSIC_VOLUME);

			FadeOut(0.5f,-1);
			return;
		}

		bAgain = false;

		if(!CheckCoinPopups())
		{
			game.PlayNextBackground(game.MUSIC_VOLUME);
			FadeOut(0.5f,-1);
		}
	}

	virtual public void Cleanup()
	{

	}

	public override void YayPressed(bool sell) 
	{		
		SoundManager.The().PlaySFX(SoundManager.SFX_POSITIVE1, 1f, true, 0);
		if (sell)
		{	
			retryPopup.Cleanup();
			retryPopup = null;
			Cleanup();
			UISystem.RemoveAllControls();
			Resources.UnloadUnusedAssets();
			System.GC.Collect();			
			game.GoToIAPScreen(1f, true);
			return;
		}
		
		if(!CheckCoinPopups())
		{
			if(!bAgain)
				game.PlayNextBackground(game.MUSIC_VOLUME);

			FadeOut(0.5f,-1);
		}
	}

	public void AddCoinPopup(string message, int bonusCoins)
	{
		// With the doubler, a bonus of 25 shows "25 Coins Doubled To" with 50 beneath, and 50 is
		// saved. Any existing popup is replaced. The saved total starts from 150 when no value is
		// stored.
		bool doubler = InAppPurchaseManager.Get().GetPurchasedQuantity(IAPScreen.coinDoublerItemId) > 0;

		string coinsText = "";

		if (doubler)
		{
			message += "\n" + bonusCoins + " Coins Doubled To";
			bonusCoins *= 2;
		}
		else
		{
			message += "\n    Coins Gained";
		}
		
		coinsText += bonusCoins;

		if (retryPopup != null)
		{
			retryPopup.Cleanup();
			retryPopup = null;
		}

		retryPopup = new RetryPopup(message, coinsText, goScore, true, bJump, charIdx);

		int totalCoins = PlayerPrefs.GetInt("Total_Coins", 150);
		totalCoins += bonusCoins;
		PlayerPrefs.SetInt("Total_Coins", totalCoins);
	}

	public bool CheckSellDoubler()
	{
		InAppPurchaseItemData data = InAppPurchaseManager.Get().GetAvailableItemData(3);

		if (data == null)
			return false;
		
		bool doubler = InAppPurchaseManager.Get().GetPurchasedQuantity(IAPScreen.coinDoublerItemId) > 0;			

		if(Middleware.GetAppStore()==AppStore.Amazon)
			return false;				
		
		if(doubler)
			return false;

		// A sale popup appears when the zoo rating has reached a threshold that the saved
		// SoldLevel is still below. Example: SoldLevel 1 and rating 25 triggers at 2 and saves 25,
		// so 2 and 20 never trigger again and 80 is next.
		int [] ratings = new int[3]{2, 20, 80};
		
		int soldLevel = PlayerPrefs.GetInt("SoldLevel", 1);	
		int rating = game.The.GetZooRating();		
		
		for(int i = 0; i < 3; ++i)
		{
			if(soldLevel < ratings[i] && rating >= ratings[i])			
			{		
				if (retryPopup != null)
				{
					retryPopup.Cleanup();
					retryPopup = null;
				}

				string message = "Buy a Coin Doubler\nFor Only "+data.currency+" "+data.price;
				message += "\nand receive double coins\nfor the rest of time!";

				retryPopup = new RetryPopup(message, "", -1, false, bJump, charIdx);
				PlayerPrefs.SetInt("SoldLevel", rating);
				sellShown = true;

				return true;
			}
		}

		// Otherwise the advert notice and a fullscreen advert appear once per screen (sellShown).
		// This needs a replay, no purchases and a store other than Amazon.
		if (bAgain && !sellShown 
		    && InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems() == 0 
		    && Middleware.GetAppStore() != AppStore.Amazon)
		{
			if (retryPopup != null)
			{
				retryPopup.Cleanup();
				retryPopup = null;
			}
			
			string message = "     Advert Showing";
			message += "\nWe need to do this to pay \nfor more Monster games.";
			message += "\nMake a purchase instead to remove ads?\n";
			
			retryPopup = new RetryPopup(message, "", -1000, false, bJump, charIdx);

			Adverts.ShowFullscreen(null);

			sellShown = true;			
			return true;
		}		
		
		return false;
	}

	public bool CheckBaseCoinPopups()
	{
		//normal coin popus
		int currentLevel = PlayerPrefs.GetInt("CharacterLevel_"+charIdx, 1);
		int payedLevel = PlayerPrefs.GetInt("PayedLevel_"+charIdx, 1);

		// Pays one level per call; several unpaid levels are paid over later calls, each with the
		// bonus for the level it pays.
		if (currentLevel > payedLevel)		
		{
			int coinBase = 25;

			// The bonus depends on the level being paid: 50 at 5, 10 and 15, 200 at 20, 30 and 40,
			// 1000 at 100, otherwise 25. Example: current level 6 with level 4 paid pays level 5
			// for 50, then level 6 for 25 on the next call.
			switch(payedLevel + 1)
			{
				
				case 5:
				case 10:
				case 15:
					coinBase = 50;
					break;
				case 20:
				case 30:
				case 40:
					coinBase = 200;
					break;
				case 100:
					coinBase = 1000;
					break;
			}
			
			int level = payedLevel + 1;
			string message = charName + " LEVEL UP!";
			message += "\n   Level: "+level;

			AddCoinPopup(message, coinBase);

			PlayerPrefs.SetInt("PayedLevel_"+charIdx, level);

			return true;
		}
		
		int coins = PlayerPrefs.GetInt("PayedGold_"+charIdx, 0);			

		// The gold star is paid once per character, as soon as the character's level reaches its
		// rarity.
		if (coins == 0 && rarity <= currentLevel)
		{	
			int bonus = 100;
			string message = charName + " Awarded";
			message += "\nThe Gold Star!";			
			AddCoinPopup(message, bonus);

			PlayerPrefs.SetInt("PayedGold_"+charIdx, 1);

			return true;
		}	

		//got any one
		int payedAnyLevel = PlayerPrefs.GetInt("AnyLevel", 1);	
		
		// AnyLevel is shared by all characters and jumps straight to the current level, so skipped
		// levels earn no extra bonus.
		if (currentLevel > payedAnyLevel)
		{	

			int bonus = 25;

			string message = "Got any Monster to";
			message += "\n   Level: "+currentLevel;			
			AddCoinPopup(message, bonus);

			PlayerPrefs.SetInt("AnyLevel", currentLevel);

			return true;
		}

		//rating
		int rating = game.The.GetZooRating();
		int target =  PlayerPrefs.GetInt("Trainer_Rating_Target", 10);					

		if (rating > target)
		{	
			int bonusCoins = 100;
			if(Middleware.GetAppStore()==AppStore.Amazon)
				bonusCoins = 30;
			string message = " Highly Rated!";
			message += "\nTrainer Rating: "+target;					
			AddCoinPopup(message, bonusCoins);
			// The target doubles after each award: 10, then 20, then 40. The message shows the
			// target just passed.
			target *= 2;
			PlayerPrefs.SetInt("Trainer_Rating_Target", target);
			return true;
		}	
		
		return false;
	}

	public override void OnFadedOut(int option)
	{
		// Expects a popup to exist when the fade ends, because every fade-out path here is started
		// from a popup button.
		retryPopup.Cleanup();
		retryPopup = null;
		base.OnFadedOut(option);
	}
}
