/*
 * Shows an end-of-round popup with a background, message and score texts and, for a non-negative
 * time, a row of stars. Its buttons appear only after a delay: Update counts pressTimer down, then
 * creates the set that matches coinPop and the sign of the time, and lays everything out again
 * every frame. CheckPressControls passes an accepted press to the current screen and then stops
 * handling presses. The owner calls Update each frame and Cleanup to take the controls out of the
 * UI system.
 */
using UnityEngine;

public class RetryPopup
{
    float pressTimer;
    float rockTimer;

    string score;
    string message;

    float goTime;
    float starSize = 10f;
    UIControl_TextureRegion backControl;
    UIControl_Button continueBut;
    UIControl_Button againBut;
    UIControl_Button yayBut;

    UIControl_Text scoreText;
    UIControl_Text messageText;
    UIControl_TextureRegion[] stars;

    public bool coinPop;

    public bool pressed = false;

    public bool jump;
    public int guy;

    public RetryPopup(string message, string score, float time, bool coinPop, bool jump, int guy)
    {
        this.jump = jump;
        this.coinPop = coinPop;
        this.score = score;
        this.message = message;
        // The buttons wait one second, or three when the time is below -100, and such a time also
        // moves the message lower.
        pressTimer = 1.0f;
        if (time < -100) {
			pressTimer = 3.0f;
		}
        rockTimer = 4.0f;
        goTime = time;
        this.guy = guy;

        AddControls();
    }
    /// <summary>
    /// Stars are added to the UI system here, so the caller owns their removal. The first count
    /// stars are highlighted with the jump or sing image and the rest are disabled, and all are
    /// scaled to starSize pixels high and placed in a row starting at x = 0, starSize apart.
    /// </summary>
    public static UIControl_TextureRegion[] CreateStars(float starSize, int person, float bestTime, bool jumpScreen)
    {
        UIControl_TextureRegion[] stars = new UIControl_TextureRegion[game.MAX_STARS];
        int count = 0;

        if (jumpScreen)
            count = game.CalcStarCountDist(bestTime, person);
        else
            count = game.CalcStarCountTime(bestTime, person);

        for (int i = 0; i < game.MAX_STARS; i++)
        {
            if (i + 1 <= count)
            {
                if (jumpScreen)
                    stars[i] = UIControlFactory.Instance().CreateControl("Store_StarHighlighted_Jump") as UIControl_TextureRegion;
                else
                    stars[i] = UIControlFactory.Instance().CreateControl("Store_StarHighlighted_Sing") as UIControl_TextureRegion;
            }
            else
                stars[i] = UIControlFactory.Instance().CreateControl("Store_StarDisabled") as UIControl_TextureRegion;

            UISystem.AddControl(stars[i]);
            stars[i].ScaleUnifomlyToPixels((int)starSize, UIControl.Axis.Height);

            float xPos = starSize * i;
            float yPos = 0.0f;

            stars[i].SetPos(xPos, yPos);
        }

        return stars;
    }

    public void AddControls()
    {
        // add the background
        string backImage = "Retry_Background0";
        if (coinPop)
            backImage = "CoinPop_Background";
        backControl = UIControlFactory.Instance().CreateControl(backImage) as UIControl_TextureRegion;

        UISystem.AddControl(backControl);
        
        scoreText = UIControlFactory.Instance().CreateControl("Retry_Score") as UIControl_Text;
        UISystem.AddControl(scoreText);

        messageText = UIControlFactory.Instance().CreateControl("Retry_Message") as UIControl_Text;
        UISystem.AddControl(messageText);

        // Stars are sized at 7% of screen height, about 34 pixels on a 480-pixel screen, and are
        // made only when goTime is zero or more; Update adds the buttons later.
        starSize = Screen.height * 0.07f;
        if(goTime >= 0)
        stars = CreateStars(starSize, guy, goTime, jump);
        
        UpdateStaticControls();
    }

    public void UpdateStaticControls()
    {
        // After Cleanup, backControl is null, so this whole layout step does nothing.
        if (backControl != null)
        {
            // Font size scales linearly with screen width, from 22 at 480 to 52 at 1024; at 800 it
            // is 22 + (320 / 544) * 30, about 39.6, truncated to 39, and widths outside that range
            // extrapolate.
            int fontsize = (int)(22.0f + ((Screen.width - 480.0f) / (1024.0f - 480.0f)) * 30.0f);

            backControl.ScaleUnifomlyToPixels((int)(Screen.height * 0.9f), UIControl.Axis.Height);
            backControl.Align(Alignment2D.HCentre | Alignment2D.VCentre);

            if (continueBut != null)
            {
                // Button heights are a tenth of screen width, which keeps each button twice as
                // wide as it is tall; continue sits at 28% across and again at 52%.
                Rect cont = new Rect(0.28f * Screen.width, 0.7f * Screen.height, 0.2f * Screen.width, 0.1f * Screen.width);

                continueBut.SetDimensions(cont);
            }
            
            if (againBut != null)
            {
                Rect cont = new Rect(0.52f * Screen.width, 0.7f * Screen.height, 0.2f * Screen.width, 0.1f * Screen.width);

                againBut.SetDimensions(cont);
            }

			if(yayBut != null)
			{
				// On its own the yay button spans 40% to 60%, centred; with a negative time it
				// moves to 52% so that it sits beside the miss-out button placed at 28%.
				Rect cont = new Rect(0.4f * Screen.width, 0.7f * Screen.height, 0.2f * Screen.width, 0.1f * Screen.width);

				if(goTime < 0)
				{
					cont = new Rect(0.52f * Screen.width, 0.7f * Screen.height, 0.2f * Screen.width, 0.1f * Screen.width);
				}

				yayBut.SetDimensions(cont);
			}

            Rect messageDimensions = new Rect(0.2f * Screen.width, 0.3f * Screen.height, 0.6f * Screen.width, 0.1f * Screen.height);
			if(goTime < -100)
			{
				messageDimensions.y = messageDimensions.y + (0.1f*Screen.height);
			}

            messageText.SetDimensions(messageDimensions);
            messageText.SetText(message);
            messageText.SetFontSize(fontsize);

            Rect scoreDimensions = new Rect(0.2f * Screen.width, 0.5f * Screen.height, 0.6f * Screen.width, 0.1f * Screen.height);
  
            scoreText.SetDimensions(scoreDimensions);
            scoreText.SetText(score);
            scoreText.SetFontSize(fontsize);

            if (stars != null)
            {
                for (int i = 0; i < game.MAX_STARS; i++)
                {
                    if (stars[i] != null)
                    {
                        // Centres the row inside the background: the left edge is the background's
                        // x plus half the width left over after MAX_STARS stars, at 60% of the way
                        // down the screen.
                        stars[i].SetPos(backControl.GetPos().x + ((backControl.Width() - (game.MAX_STARS * starSize)) / 2) + (starSize * i), Screen.height * 0.6f);
                        stars[i].SetZOffset(0.0f);
                    }
                }
            }
        }
    }

    public void Cleanup()
    {
        // Each control is removed and its field set to null, so a later call finds nothing to
        // remove.
        if (scoreText != null)
        {
            UISystem.RemoveControl(scoreText);
            scoreText = null;
        }      
        
        if (backControl != null)
        {
            UISystem.RemoveControl(backControl);
            backControl = null;
        }
        
        if (continueBut != null)
        {
            UISystem.RemoveControl(continueBut);
            continueBut = null;
        }

        if (againBut != null)
        {
            UISystem.RemoveControl(againBut);
            againBut = null;
        }

		if(yayBut != null)
		{
			UISystem.RemoveControl(yayBut);
			yayBut = null;
		}
		
        if (messageText != null)
        {
            UISystem.RemoveControl(messageText);
            messageText = null;
        }

        if (stars != null)
        {
            for (int i = 0; i < game.MAX_STARS; i++)
            {
                if (stars[i] != null)
                {
                    UISystem.RemoveControl(stars[i]);
                    stars[i] = null;
                }
            }

            stars = null;
        }
    }

    public void CheckPressControls()
    {
        // Once a press has been handled, later frames do nothing here.
        if (pressed)
            return;

        // A negative time is passed on as noTime to the continue and yay callbacks.
        bool noTime = goTime < 0;

        if (continueBut != null && continueBut.IsPressedOnce() && pressTimer <= 0)
        {
            game.CurrentScreen.ContinuePressed(noTime);
            pressed = true;
        }
        
        if (againBut != null && againBut.IsPressedOnce() && pressTimer <= 0)
        {
            game.CurrentScreen.AgainPressed();
            pressed = true;
        }

		if (yayBut != null && yayBut.IsPressedOnce() && pressTimer <= 0)
		{
			game.CurrentScreen.YayPressed(noTime);
			pressed = true;
		}
    }

    public void Update(float elapsed)
    {
        if (pressTimer > 0)
        {
            pressTimer -= elapsed;
        }
        else
        {
            bool update = false;
            // Coin popups get only the yay button; a negative time gets yay plus a miss-out image
            // on continueBut; otherwise the popup gets again plus a zoo image on continueBut. The
            // null checks make each button appear once.
            if (coinPop)
            {

                if (yayBut == null)
                {
                    yayBut = UIControlFactory.Instance().CreateControl("Store_Button_Yay") as UIControl_Button;
                    UISystem.AddControl(yayBut);
                    update = true;
                }
            }
            else
            {
                if (goTime < 0)
                {
                    if (yayBut == null)
                    {
                        yayBut = UIControlFactory.Instance().CreateControl("Store_Button_Yay") as UIControl_Button;
                        UISystem.AddControl(yayBut);
                        update = true;
                    }

                    if (continueBut == null)
                    {
                        continueBut = UIControlFactory.Instance().CreateControl("Store_Button_MissOut") as UIControl_Button;
                        UISystem.AddControl(continueBut);
                        update = true;
                    }
                }
                else
                {
                    if (againBut == null)
                    {
                        againBut = UIControlFactory.Instance().CreateControl("Store_Button_Again") as UIControl_Button;
                        UISystem.AddControl(againBut);
                        update = true;
                    }

                    if (continueBut == null)
                    {
                        continueBut = UIControlFactory.Instance().CreateControl("Store_Button_Zoo") as UIControl_Button;
                        UISystem.AddControl(continueBut);
                        update = true;
                    }
                }
            }

            if(update)
            {
                UpdateStaticControls();
            }
        }

        // Layout runs every frame, so a change of screen size moves the controls.
        UpdateStaticControls();
        CheckPressControls();
    }
}
