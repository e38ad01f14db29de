/*
 * Runs the screen where the player chooses sing or jump mode for one character. Activation builds
 * the ChooseScreen UI and a background scaled to the screen height and centred. It adds two text
 * blocks showing the best time and best distance saved for the character, each above a row of
 * stars. Update starts the matching game when either button is pressed, then runs the base fade
 * logic. selectedCharacter and the other public fields must be set before activation, since both
 * the UI and the game start read them.
 */
using UnityEngine;
using Priralin;

public class ChooseScreen : GameScreen 
{
	UIControl_Button sing_button;
	UIControl_Button jump_button;
	public int selectedSong;
	public int selectedCharacter;
	public SongConfig songConfig;
	public string name;
	public int rarity;

	UIControl_TextureRegion [] starsLeft;
	UIControl_TextureRegion [] starsRight;
	
	public ChooseScreen()
	{
	}

	public override void OnActivate()
	{
		AddControls();
	}

	public override void OnDeactivate()
	{
		RemoveControls();
	}
	
	public void AddControls()
	{
		UIControl control = Priralin.UISystem.CreateControl<UIControl>("ChooseScreen");
		game.The.ui.Add<UIControl>(control, true);

		sing_button = game.The.ui.FindControl<UIControl_Button>("opt_sing_button", true);
		jump_button = game.The.ui.FindControl<UIControl_Button>("opt_jump_button", true);

		//-----text size---------
		UIControl0 background = UIControlFactory.Instance().CreateControl("Choose_Background");
		UISystem.AddControl(background);
		Rect newDim = background.GetDimensions();
		float nHei = newDim.height;
		float nWid = background.GetDimensions().width;
		// The background is scaled to fill the screen height and centred horizontally. Example:
		// 800×512 on a 1024×768 screen gives ratio 1.5, size 1200×768 and x = (1024-1200)/2 = -88,
		// so the overflow is cropped equally on both sides.
		float ratio = Screen.height / nHei;
		nHei *= ratio; nWid *= ratio;
		background.SetDimensions(new Rect((Screen.width-nWid)/2, 0, nWid, nHei));

		// Font size grows linearly from 22 at width 480 to 49 at width 1024, with no clamp beyond
		// either end. Example: width 752 gives 22 + 272/544·27 = 35.5, truncated to 35.
		int fontSize = (int)(22 + ((float)Screen.width-480) / (1024-480) * 27);
		
		UIControl_Text singText = UIControlFactory.Instance().CreateControl("Choose_TextLeft1") as UIControl_Text;
		UISystem.AddControl(singText);
		singText.SetPos(Screen.height*0.3f, Screen.height*0.35f);
		singText.SetFontSize(fontSize);
		float bestTime = PlayerPrefs.GetFloat("BestCharTime_"+selectedCharacter, 0);
		string nText = "   Sing\n Best Time\n "+CompetitionScreen.FormatTime(bestTime);
		singText.SetText(nText);

		float starSize = Screen.height * 0.07f;
		// The loops below index game.MAX_STARS entries, so CreateStars must return at least that
		// many.
		starsLeft = RetryPopup.CreateStars(starSize, selectedCharacter, bestTime, false);

		for (int i = 0; i < game.MAX_STARS; i++) 
		{
			// The left row starts 0.2 screen heights from the left edge, with stars one star size
			// apart.
			starsLeft[i].SetPos(Screen.height*0.2f +  starSize * i, Screen.height*0.5f);
			starsLeft[i].SetZOffset(0);
		}

		UIControl_Text jumpText = UIControlFactory.Instance().CreateControl("Choose_TextRight1") as UIControl_Text;
		UISystem.AddControl(jumpText);
		jumpText.SetPos(Screen.width - Screen.height*0.3f, Screen.height*0.35f);
		jumpText.SetFontSize(fontSize);
		float farthestJump = PlayerPrefs.GetFloat("BestCharDist_"+selectedCharacter, 0);
		// The best distance is truncated to whole units for display; the unrounded value still
		// drives the stars.
		int bestDist = (int)farthestJump;
		nText = "   Jump\n Best Distance\n     "+bestDist;
		jumpText.SetText(nText);
		starsRight = RetryPopup.CreateStars(starSize, selectedCharacter, farthestJump, true);

		for (int i = 0; i < game.MAX_STARS; i++) 
		{
			// This mirrors the left row. Shifting the start left by MAX_STARS star widths makes
			// the row end 0.2 screen heights from the right edge.
			starsRight[i].SetPos(Screen.width - Screen.height*0.2f -game.MAX_STARS*starSize + starSize * i, Screen.height*0.5f);
			starsRight[i].SetZOffset(0);
		}
	}
	
	public void RemoveControls()
	{
		// Clears both UI systems and nulls the cached buttons, so Update's null checks skip the
		// press tests after deactivation.
		UISystem.RemoveAllControls();
		game.The.ui.RemoveAll();
		sing_button = null;
		jump_button = null;
		starsLeft = null;
		starsRight = null;
	}

	public override bool Update(float elapsed)
	{					
		if(sing_button!=null && sing_button.IsPressed())
		{
			game.StartMusicGame(selectedSong, selectedCharacter, songConfig, name, rarity);
		}
		
		if(jump_button!=null && jump_button.IsPressed())
		{
			game.StartJumpGame(selectedCharacter, name, rarity, songConfig, selectedCharacter);
		}
		
		return base.Update(elapsed);
	}
}
