/*
 * Base class for screens, with a full-screen black fade. FadeOut and FadeIn reset the fade state.
 * Update advances it each frame and computes the alpha, and OnGUI draws the black texture at that
 * alpha. Init must run first so the texture is loaded.
 */
using UnityEngine;
using Priralin;

public abstract class GameScreen : Messenger
{
	private Texture fadeImage;

	public float fadeOutTime = -1;
	private float fadeInTime = -1;
	private float currentFadeTime = 0;
	private int fadeOutOption = -1;

	/// <summary>
	/// At zero or below nothing is drawn; -1 marks that no fade is running.
	/// </summary>
	private float fadeAlpha = -1;
	
	/// <summary>
	/// Scales the fade-out alpha upward; at 0 the alpha is unchanged.
	/// </summary>
	private float overFade = 0;
	
	private bool hadBlackRender = false;
	
	public bool isZoo = false;
	public bool gotoIAPScreen = false;		

	public virtual void Init()
	{
		fadeImage = (Texture)Resources.Load("Graphics/BlankBlack");
	}

	public void FadeOut(float time, int opt = -1)
	{
		fadeOutTime = time;
		fadeInTime = -1;
		currentFadeTime = 0;
		fadeOutOption = opt;
		fadeAlpha = 0;
		hadBlackRender = false;
	}

	public void FadeIn(float time, int opt = -1)
	{
		fadeOutTime = -1;
		fadeInTime = time;
		currentFadeTime = 0;
		fadeOutOption = opt;
		fadeAlpha = 1;
	}

	public virtual void LoadRelativityContent()
	{

	}

	public virtual void OnGUI()
	{
		if (fadeAlpha <= 0)
			return;

		//---fade render
		float col = fadeAlpha;
		// Records a fully black frame; a fade-out only completes after one has been drawn.
		if(col >= 1)
		{
			hadBlackRender = true;
			col = 1;
		}
		else
		{
			hadBlackRender = false;
		}
		GUI.color = new Color(1, 1, 1, col);
		
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), 
		                fadeImage);
		
		GUI.color = new Color(1, 1, 1, 1);
	}

	public virtual void OnApplicationFocus(bool gain)
	{
	}
	
	public virtual void OnApplicationPause(bool start)
	{

	}

	public virtual void ContinuePressed(bool sell)
	{

	}
	
	public virtual void AgainPressed()
	{
		
	}
	
	public virtual void YayPressed(bool sell)
	{
		
	}	

	public virtual void OnScreenResChanged()
	{

	}

	public virtual void OnFadedOut(int option)
	{

	}

	public virtual bool Update(float elapsed)
	{
		if (fadeOutTime > 0.0f)
		{
			//---calculate fade--------
			float perc = fadeOutTime-currentFadeTime;
			// Alpha uses the time before this frame is added. Example: fadeOutTime 0.5 with 0.2
			// elapsed gives perc 0.3/0.5 = 0.6 and alpha 0.4.
			perc = perc/fadeOutTime;
			fadeAlpha = (1-perc);
			fadeAlpha *= (1+overFade);
			currentFadeTime += elapsed;
			// Waits for both the time to pass and one fully black frame, ends the fade, then calls
			// OnFadedOut once, which may start a new fade.
			if(currentFadeTime > fadeOutTime && hadBlackRender)
			{
				fadeOutTime = -1; currentFadeTime = 0;
				OnFadedOut(fadeOutOption);
			}
		}
		else if (fadeInTime > 0.0f)
		{
			// Calculate the alpha value to render
			float perc = (fadeInTime - currentFadeTime)/fadeInTime;
			// A fade-in runs alpha from 1 down toward 0 over fadeInTime seconds.
			fadeAlpha = perc;
			currentFadeTime += elapsed;
			if(currentFadeTime > fadeInTime) {fadeInTime = -1; currentFadeTime = 0;}
		}
		else
		{
			// With no fade running, alpha -1 makes OnGUI skip the overlay.
			fadeAlpha = -1;
		}

		return false;
	}
	
	public virtual void OnActivate()
	{
		gotoIAPScreen = false;
	}
	
	public virtual void OnDeactivate()
	{

	}
}
