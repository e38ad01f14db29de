/*
 * Builds and runs one row of the store or zoo list. CreateUI puts a button into a scroller, with
 * an optional icon, a title, a description with four star controls for characters, and a price
 * label, then picks the button texture for its lock state. Each frame, Update hides the controls
 * once the button leaves the screen vertically, keeps the texture in step with IsLocked and
 * rewrites the price text. CreateUI has to run first, since Update and UpdatePriceTag use
 * ctrl_Price and ctrl_Title without null checks. Star counts and levels are read from PlayerPrefs
 * keys built from characterIndex.
 */
using System;
using UnityEngine;
public class MenuOption
{
	public int songIndex;
	public int characterIndex;
	public int cost;
	/// <summary>
	/// Starts at -1, a value that matches neither state, so the first SetPadlockIcon call always
	/// sets a texture; afterwards 1 means the locked texture is shown and 0 the unlocked one.
	/// </summary>
	public int lockedStateOpt = -1;
	public int column;
	public string name;
	public string description;
	public string iconPath;
	public string iapId;
	public string price;
	public string unlockingIaps;
	/// <summary>
	/// For characters, CreateUI replaces this three-slot array with the four controls from
	/// CreateStarsFront.
	/// </summary>
	public UIControl_TextureRegion[] ctrl_Stars = new UIControl_TextureRegion[3];
	/// <summary>
	/// Set by UpdatePriceTag once the purchase manager lists iapId; Update asks for a purchase only
	/// when it is set.
	/// </summary>
	public bool readyToPurchase;
	public bool highlighted;
	/// <summary>
	/// Compared with the stored character level to decide whether the fourth star is lit.
	/// </summary>
	public int rarity = 0;
	public SongConfig songConfig;
	private UIControl_Button ctrl_Button;
	private UIControl_TextureRegion ctrl_Icon;
	public UIControl_Text ctrl_Title;
	public UIControl_Text ctrl_Description;
	public UIControl_Text ctrl_Price;
	/// <summary>
	/// Chooses the button template in CreateUI and the unlocked texture in both CreateUI and
	/// SetPadlockIcon.
	/// </summary>
	private bool fromShop;
	/// <summary>
	/// Star controls are not toggled here, only the five controls held in fields, and each only if
	/// it exists.
	/// </summary>
	public void SetVisible(bool visible)
	{
		if (this.ctrl_Button != null)
		{
			this.ctrl_Button.SetVisible(visible);
		}
		if (this.ctrl_Icon != null)
		{
			this.ctrl_Icon.SetVisible(visible);
		}
		if (this.ctrl_Title != null)
		{
			this.ctrl_Title.SetVisible(visible);
		}
		if (this.ctrl_Price != null)
		{
			this.ctrl_Price.SetVisible(visible);
		}
		if (this.ctrl_Description != null)
		{
			this.ctrl_Description.SetVisible(visible);
		}
	}
	/// <summary>
	/// Returns four stars laid out left to right, starSize apart, starting at x = 0. The first
	/// three show the distance star count and the fourth shows whether the stored level has reached
	/// rarity.
	/// </summary>
	public UIControl_TextureRegion[] CreateStarsFront(float starSize, int character)
	{
		UIControl_TextureRegion[] result = new UIControl_TextureRegion[4];
		// A character with nothing saved counts as best distance 0 and level 1.
		float bestDist = PlayerPrefs.GetFloat("BestCharDist_" + this.characterIndex, 0f);
		int level = PlayerPrefs.GetInt("CharacterLevel_" + this.characterIndex, 1);
		int starCountDist = game.CalcStarCountDist(bestDist, this.characterIndex);
		for (int i = 0; i < 3; i++)
		{
			// With a star count of 2, stars 0 and 1 are lit and star 2 is disabled.
			if (i + 1 <= starCountDist)
			{
				result[i] = (UIControlFactory.Instance().CreateControl("Store_StarHighlighted_Jump") as UIControl_TextureRegion);
			}
			else
			{
				result[i] = (UIControlFactory.Instance().CreateControl("Store_StarDisabled") as UIControl_TextureRegion);
			}
			UISystem.AddControl(result[i]);
			result[i].ScaleUnifomlyToPixels((int)starSize, UIControl0.Axis.Y);
			float pixelX = starSize * i;
			float pixelY = 0f;
			result[i].SetPos(pixelX, pixelY);
		}
		// With the defaults, level 1 and rarity 0, the fourth star is lit.
		if (level >= this.rarity)
		{
			result[3] = (UIControlFactory.Instance().CreateControl("Store_StarHighlighted") as UIControl_TextureRegion);
		}
		else
		{
			result[3] = (UIControlFactory.Instance().CreateControl("Store_StarDisabled") as UIControl_TextureRegion);
		}
		UISystem.AddControl(result[3]);
		result[3].ScaleUnifomlyToPixels((int)starSize, UIControl0.Axis.Y);
		// CreateUI sets these positions again after making the stars children of the button.
		result[3].SetPos(starSize * 3f, 0f);
		return result;
	}
	public void CreateUI(float yPos, UIControl_Scroller scroller, float textYCutOff, bool fromShop)
	{
		this.fromShop = fromShop;
		float uiScale = StoreUtil.ComputeUIScale();
		float maxScale = 1.25f;
		Mathf.Clamp(uiScale, 0.5f, maxScale);
		// The font size grows linearly with screen width: 22 at 480 px, 34 at 1024 px, and 28 at
		// 752 px.
		int fontSize = (int)(22f + ((Screen.width - 480f) / 544f) * 12f);
		if (this.fromShop)
		{
			this.ctrl_Button = (UISystem.CreateAndAddControl("Store_Button_FromShop") as UIControl_Button);
		}
		else
		{
			this.ctrl_Button = (UISystem.CreateAndAddControl("Store_Button") as UIControl_Button);
		}
		// The button is scaled to half the screen width with its scale capped at 1.25, then made
		// 25% taller.
		this.ctrl_Button.ScaleUnifomlyToPixelsMinMax((Screen.width / 4) * 2, UIControl0.Axis.X, 0f, maxScale);
		this.ctrl_Button.SetHeight(this.ctrl_Button.Height() * 1.25f);
		this.ctrl_Button.SetPos(0f, yPos);
		StoreUtil.CentreInColumn(this.ctrl_Button, 2 * this.column, 2);
		this.ctrl_Button.SetName("Button_" + this.name);
		this.ctrl_Button.SetDisableOnDrag(true);
		if (this.fromShop)
		{
			this.ctrl_Button.SetTextureName("Graphics/Store/st_button_unlock_shop");
		}
		else
		{
			this.ctrl_Button.SetTextureName("Graphics/Store/st_button_unlocked");
		}
		scroller.AddControl(this.ctrl_Button);
		// The text centre defaults to the button's horizontal middle. With an icon it moves to the
		// middle of the space right of the icon: for a button at x = 0, 400 wide, with an 80-wide
		// icon, that is 80 + 160 = 240.
		float textX = this.ctrl_Button.GetPos().x + this.ctrl_Button.Width() / 2f;
		if (this.iconPath != null && this.iconPath.Length > 0)
		{
			this.ctrl_Icon = (UIControlFactory.Instance().CreateControl("Store_Icon") as UIControl_TextureRegion);
			this.ctrl_Icon.SetTextureName(this.iconPath);
			UISystem.AddControl(this.ctrl_Icon);
			// The icon is 90% of the button height, sits vertically centred at the left edge and
			// is moved 10 px inward.
			this.ctrl_Icon.ScaleUnifomlyToPixels((int)(this.ctrl_Button.Height() * 0.9f), UIControl0.Axis.Y);
			this.ctrl_Button.AddChild(this.ctrl_Icon);
			this.ctrl_Icon.Align(Alignment2D.VCentre | Alignment2D.Left);
			this.ctrl_Icon.Move(new Vector2(10f, 0f));
			textX = this.ctrl_Button.GetPos().x + this.ctrl_Icon.Width() + (this.ctrl_Button.Width() - this.ctrl_Icon.Width()) / 2f;
		}
		this.ctrl_Title = (UIControlFactory.Instance().CreateControl("Store_TextTitle") as UIControl_Text);
		UISystem.AddControl(this.ctrl_Title);
		// Text rows are placed by fractions of the button height: the title at 20%, the
		// description at 50%, and the price near the bottom right.
		this.ctrl_Title.SetPos(textX, this.ctrl_Button.GetPos().y + this.ctrl_Button.Height() * 0.2f);
		this.ctrl_Title.useYFade = true;
		this.ctrl_Title.yFadeCutoff = (int)textYCutOff;
		this.ctrl_Title.yFadeDist = 10;
		this.ctrl_Title.SetText(game.AddLineBreaks(this.name));
		this.ctrl_Title.SetFontSize(fontSize);
		scroller.AddControl(this.ctrl_Title);
		// The description control is created when there is description text or a song index, but
		// its text is set only in the character branch below.
		if ((this.description != null && this.description.Length > 0) || this.songIndex != -1)
		{
			this.ctrl_Description = (UIControlFactory.Instance().CreateControl("Store_TextDescription") as UIControl_Text);
			UISystem.AddControl(this.ctrl_Description);
			this.ctrl_Description.SetPos(textX, this.ctrl_Button.GetPos().y + this.ctrl_Button.Height() * 0.5f);
			this.ctrl_Description.useYFade = true;
			this.ctrl_Description.yFadeCutoff = (int)textYCutOff;
			this.ctrl_Description.yFadeDist = 15;
			this.ctrl_Description.SetFontSize(fontSize);
			scroller.AddControl(this.ctrl_Description);
			if (this.characterIndex != -1)
			{
				float bestTime = PlayerPrefs.GetFloat("BestCharTime_" + this.characterIndex, 0f);
				int level = PlayerPrefs.GetInt("CharacterLevel_" + this.characterIndex, 1);
				string text = string.Empty;
				// Zoo screens show the character level; the store shows the cost in coins.
				if (game.CurrentScreen.isZoo)
				{
					text = "Level: " + level;
				}
				else
				{
					text = "Cost: " + this.cost + " Coins";
				}
				this.ctrl_Description.SetText(text);
				float starSize = this.ctrl_Button.Height() * 0.2f;
				float iconWidth = (this.ctrl_Icon != null) ? this.ctrl_Icon.Width() : 0f;
				this.ctrl_Stars = this.CreateStarsFront(starSize, this.characterIndex);
				for (int i = 0; i < 4; i++)
				{
					this.ctrl_Button.AddChild(this.ctrl_Stars[i]);
					// The four stars are centred in the width right of the icon. With width 400,
					// icon 80 and star 20: (400 - 80 - 80) / 2 + 80 = 200 for the first star, then
					// 220, 240 and 260, each 3 px above the bottom.
					float pixelX = (this.ctrl_Button.Width() - iconWidth - starSize * 4f) / 2f + starSize * i + iconWidth;
					float pixelY = this.ctrl_Button.Height() - starSize - 3f;
					this.ctrl_Stars[i].SetPos(pixelX, pixelY);
				}
			}
		}
		this.ctrl_Price = (UIControlFactory.Instance().CreateControl("Store_TextPrice") as UIControl_Text);
		UISystem.AddControl(this.ctrl_Price);
		this.ctrl_Price.SetPos(this.ctrl_Button.GetPos().x + this.ctrl_Button.Width() - 15f, this.ctrl_Button.GetPos().y + this.ctrl_Button.Height() - 2f);
		this.ctrl_Price.useYFade = true;
		// The price fades 20 px further down than the other texts.
		this.ctrl_Price.yFadeCutoff = (int)textYCutOff + 20;
		this.ctrl_Price.yFadeDist = 15;
		// The price starts empty; UpdatePriceTag or Update fills it in later.
		this.ctrl_Price.SetText(string.Empty);
		this.ctrl_Price.SetFontSize(fontSize);
		scroller.AddControl(this.ctrl_Price);
		// Because lockedStateOpt is still -1 here, this call always applies a texture.
		this.SetPadlockIcon(this.IsLocked());
	}
	/// <summary>
	/// Swaps the texture only when the wanted state differs from lockedStateOpt, so the per-frame
	/// calls from Update do nothing once the state is set. The control is removed from the UI
	/// system before the texture change and added back after it.
	/// </summary>
	private void SetPadlockIcon(bool locked)
	{
		if (this.ctrl_Button != null)
		{
			if (locked && this.lockedStateOpt != 1)
			{
				UISystem.RemoveControl(this.ctrl_Button);
				this.ctrl_Button.SetTextureName("Graphics/Store/st_button");
				UISystem.AddControl(this.ctrl_Button);
				this.lockedStateOpt = 1;
			}
			if (!locked && this.lockedStateOpt != 0)
			{
				UISystem.RemoveControl(this.ctrl_Button);
				if (this.fromShop)
				{
					this.ctrl_Button.SetTextureName("Graphics/Store/st_button_unlock_shop");
				}
				else
				{
					this.ctrl_Button.SetTextureName("Graphics/Store/st_button_unlocked");
				}
				UISystem.AddControl(this.ctrl_Button);
				this.lockedStateOpt = 0;
			}
		}
	}
	/// <summary>
	/// Stores the flag, which Update reads to show "selected". It adds or removes a full-size
	/// overlay child, looked up by name so repeated calls don't stack overlays.
	/// </summary>
	public void Highlight(bool doHighlight)
	{
		this.highlighted = doHighlight;
		if (this.ctrl_Button == null)
		{
			return;
		}
		UIControl0 highlight = this.ctrl_Button.FindControl("Store_Button_Highlight");
		if (doHighlight && highlight == null)
		{
			UIControl_TextureRegion newHighlight = UIControlFactory.Instance().CreateControl("Store_Button_Highlight") as UIControl_TextureRegion;
			UISystem.AddControl(newHighlight);
			newHighlight.SetHeight(this.ctrl_Button.Height());
			newHighlight.SetWidth(this.ctrl_Button.Width());
			this.ctrl_Button.AddChild(newHighlight);
			newHighlight.SetPos(0f, 0f);
		}
		else if (!doHighlight && highlight != null)
		{
			if (highlight.GetParent() != null)
			{
				highlight.GetParent().RemoveChild(highlight);
			}
			UISystem.RemoveControl(highlight);
		}
	}
	/// <summary>
	/// Returns 0 before CreateUI has made the button.
	/// </summary>
	public float Height()
	{
		if (this.ctrl_Button != null)
		{
			return this.ctrl_Button.Height();
		}
		return 0f;
	}
	private string ToString()
	{
		return "songIndex=" + this.songIndex.ToString() + " characterIndex=" + this.characterIndex.ToString() + " name=" + this.name + " iconPath=" + this.iconPath + " iapId=" + this.iapId + " unlockingIaps=" + this.unlockingIaps;
	}
	/// <summary>
	/// Looks through the available purchase items for one whose id matches iapId exactly. If the
	/// item has no price it shows a placeholder, otherwise the currency and price. Without iapId or
	/// a match, nothing changes.
	/// </summary>
	public void UpdatePriceTag()
	{
		if (this.iapId != null)
		{
			for (int i = 0; i < InAppPurchaseManager.Get().GetAvailableItemCount(); i++)
			{
				InAppPurchaseItemData availableItemData = InAppPurchaseManager.Get().GetAvailableItemData(i);
				if (availableItemData.itemId.CompareTo(this.iapId) == 0)
				{
					string text = null;
					if (availableItemData.price == null || availableItemData.price.Length == 0)
					{
						text = "$ XX.XX";
					}
					else
					{
						text = availableItemData.currency + " " + availableItemData.price;
					}
					this.readyToPurchase = true;
					this.ctrl_Price.SetText(text);
				}
			}
		}
	}
	/// <summary>
	/// Reads the button click once. A click on the row titled "Restore Purchases" starts a purchase
	/// restore; ctrl_Button must already exist.
	/// </summary>
	public bool Clicked()
	{
		bool result = this.ctrl_Button.Clicked();
		if (this.ctrl_Title != null && this.ctrl_Title.GetText().CompareTo("Restore Purchases") == 0 && result)
		{
			InAppPurchaseManager.Get().RestorePurchases();
		}
		return !this.IsLocked() && this.ctrl_Button != null && result;
	}
	/// <summary>
	/// Returns false, so every option is treated as unlocked.
	/// </summary>
	private bool IsLocked()
	{
		return false;
	}
	public void Update()
	{
		this.UpdateVisible();
		bool locked = this.IsLocked();
		this.SetPadlockIcon(locked);
		// Unlocked options, and options with no unlocking purchases, only get their status text
		// updated here.
		if (this.unlockingIaps == null || this.unlockingIaps.Length == 0 || !locked)
		{
			if (this.highlighted)
			{
				// The text check stops the blue "selected" text and its colour from being set
				// again every frame.
				if (this.ctrl_Price.GetText() != null && this.ctrl_Price.GetText().CompareTo("selected") != 0)
				{
					this.ctrl_Price.SetTextColor(new Color(0f, 0.3f, 1f, 1f));
					this.ctrl_Price.SetText("selected");
				}
			}
			else
			{
				// The status text is green: "owned" on the zoo screen and "for sale" in the store.
				if (this.ctrl_Price.GetText() != null && this.ctrl_Price.GetText().CompareTo("owned") != 0)
				{
					this.ctrl_Price.SetTextColor(new Color(0.5f, 1f, 0.5f, 1f));
					if (game.CurrentScreen.isZoo)
					{
						this.ctrl_Price.SetText("owned");
					}
					else
					{
						this.ctrl_Price.SetText("for sale");
					}
				}
				// The restore row shows no status text.
				if (this.ctrl_Title.GetText().CompareTo("Restore Purchases") == 0)
				{
					this.ctrl_Price.SetText(string.Empty);
				}
			}
			return;
		}
		// A locked option with no price yet shows "Connecting..." until a price tag arrives.
		if ((this.ctrl_Price.GetText() == null || this.ctrl_Price.GetText().Length == 0) && locked)
		{
			this.ctrl_Price.SetText("Connecting...");
			return;
		}
		if (InAppPurchaseManager.Get().CountPendingTransactions() > 0)
		{
			this.ctrl_Price.SetText("Waiting...");
			return;
		}
		// After pending transactions finish, the price tag is fetched again in place of
		// "Waiting...".
		if (this.ctrl_Price.GetText() == "Waiting...")
		{
			this.UpdatePriceTag();
		}
		// A click on a locked option requests the purchase only once its price has been received.
		if (locked && this.ctrl_Button != null && this.ctrl_Button.Clicked())
		{
			if (this.readyToPurchase)
			{
				InAppPurchaseManager.Get().RequestPurchase(this.iapId);
			}
			else
			{
				Analytics.LogEvent("NotReadyToPurchase", null, false);
				Debug.Log("Still not ready to purchase...");
			}
		}
	}
	/// <summary>
	/// Shows the row while any part of the button overlaps the screen vertically. With a height of
	/// 100, rect.y = -50 is visible and rect.y = -100 is hidden.
	/// </summary>
	private void UpdateVisible()
	{
		if (this.ctrl_Button != null)
		{
			Rect rect = this.ctrl_Button.ComputeFinalDimensions();
			bool visible = rect.y + this.Height() > 0f && rect.y < Screen.height;
			this.SetVisible(visible);
		}
	}
}
