/*
 * Runs a four-lane rhythm game. A tune's note chart is read from text assets into an array of
 * MovingButton entries. A looping song clock scrolls these down the fretboard, and taps on four
 * lane buttons count as hits or misses that refill or drain a life bar. When the bar empties, Dead
 * stores best times, XP and level in PlayerPrefs and opens a retry popup. Update drives each
 * frame: timers, lights, UpdateButtons, CheckScoreLevel, then UpdateMovingControls, which also
 * reads taps. NewGame must run first, because it loads the chart and sets nextButton through
 * NextButton.
 */
using System;
using System.IO;
using UnityEngine;

public class SingScreen : CompetitionScreen
{
    private const float TIME_TRIAL_OVER = 200.0f;
    /// <summary>
    /// Twenty hits refill an empty bar, and one miss undoes two hits.
    /// </summary>
    private const float LIFE_GAIN_PER_HIT = 0.05f;
    private const float LIFE_LOSS_PER_MISS = 0.1f;
	private const int BUTTON_SIZE = 30;
    /// <summary>
    /// Fraction of screen height per unit of scaled distance. A button at distance 0 sits at 1 -
    /// 0.16 = 0.84 of the height, and at distance 5 it sits at 1 - (0.16 + 0.45) = 0.39.
    /// </summary>
    private const float Y_POS_PER_OFFSET = 0.09f;
    private const float BUTTON_Y_LINE = 300.0f;
	/// <summary>
	/// Buttons farther than MAX_BUTTON_OFFSET scaled units fade out over the next 0.1 units.
	/// UpdateButtons stops drawing at MAX_BUTTON_OFFSET_FADE.
	/// </summary>
	private const float MAX_BUTTON_OFFSET = 10.0f;
    private const float MAX_BUTTON_OFFSET_FADE = 10.1f;
    /// <summary>
    /// Set on a lane when the chart auto-misses it. While it counts down, stray taps on that lane
    /// are not charged as a second miss.
    /// </summary>
    private const float CANT_MISS_TIME = 0.8f;
    private const float CHEER_VOLUME = 0.6f;
    private const float TALK_VOLUME = 0.6f;

    private const float MOVE_OFF_START = 1.0f;
    private const float MOVE_OFF_END = 2.5f;
    private const float MOVE_IN_END = 4.0f;

	private bool changeGuy = false;
    private int guyOff = 0;

    public bool bTrialKilled = false;

    /// <summary>
    /// Wall-clock start of the run in seconds, from Environment.TickCount. goScore is the seconds
    /// survived since then.
    /// </summary>
    private float goStartTime = 0.0f;
    /// <summary>
    /// Position in the chart in song seconds. It stays within 0..totalTime by wrapping, so the
    /// chart repeats for as long as the player survives.
    /// </summary>
    private float currentLoopTime = 0.0f;
    private Guy theGuy = new Guy();
    /// <summary>
    /// scoreLevel is the life shown in the bar and tested for death. It chases scoreTargetLevel,
    /// which hits and misses change at once.
    /// </summary>
    private float scoreLevel = 0.0f;
    private float scoreTargetLevel = 0.0f;

    private float newGameTimer = 2.0f;

    private UIControl_TextureRegion stageControl = null;
    private UIControl_TextureRegion crowdControl = null;
    private UIControl_TextureRegion fretboardControl = null;
    private UIControl_TextureRegion barBackgroundControl = null;
    private UIControl_TextureRegion scoreBoardControl = null;
    private UIControl_TextureRegion barFillControl = null;
    private UIControl_Text textControl = null;

    /// <summary>
    /// Song speed multiplier. Update raises it by timeAdjusterPerSec every second, so the chart
    /// speeds up over the run.
    /// </summary>
    private float timeAdjuster = 1.0f;
    private float totalTime = 0.0f;
    /// <summary>
    /// Cooldown after a background track change. While it is positive, CheckAndPlaybackground
    /// ignores requests.
    /// </summary>
    private float backChangetimer = -1.0f;

    /// <summary>
    /// The compressor starts at 1.2 and falls 0.0025 per second, but the value in use is clamped to
    /// 0.65..1.0. It stays at 1.0 for the first 80 s and reaches 0.65 at 220 s. Multiplying
    /// distances by it packs buttons closer to the hit line. The leeway tests use the same scaled
    /// distance, so a smaller value widens the leeway in song time.
    /// </summary>
    private float currentCompressor = 0.0f;
    private float currentUseCompressor = 0.0f;
    private float compressorPerSec = 0.0f;
    private float minCompressor = 0.0f;
    private float maxCompressor = 0.0f;


    private int numButtons = 0;
    private int crowdFrame = 0;

    MovingButton[] buttons = null;

    /// <summary>
    /// Index of the chart entry the player must hit now, and of the one after it. Both wrap to 0 at
    /// the end of the array.
    /// </summary>
    private int nextButton = 0;
    private int nextNext = 0;

    private int tempMoo = 3;
    /// <summary>
    /// Lanes of nextButton not yet hit. HitButton clears them one at a time.
    /// </summary>
    bool[] nextRequirements = new bool[4];
    bool[] nextNextRequirements = new bool[4];
    float[] buttonXPositions = new float[4];
    float[] missTimers = new float[4];
    float buttonLeeway = 1.5f;


    float fadeIn = 2.0f;
    float fadeLength = 2.0f;

    private float songSpeedAdjust = 0.3f;
    private float songButtonAdjust = 5.0f;
    private float songNoteAdjust = 0.0f;
    private float timeAdjusterPerSec = 0.0f;
    public int TUNE_WEWISHYOU = 0;

    /// <summary>
    /// crowdFrame is 0 when idle and alternates 1 and 2 while the crowd cheers. showingCrowd is the
    /// frame now on screen, or -1 when none is.
    /// </summary>
    private float crowdTimer = 0.0f;
    private float cheerVolume = 0.0f;
    /// <summary>
    /// Last track asked for through CheckAndPlaybackground. 3 is requested at start, on misses and
    /// on death, and 2 on hits while life is high.
    /// </summary>
    private int backGroundIdx = -1;
    

    public int TUNE_DECKTHEHALLS = 1;
    public int TUNE_3KINGS = 2;
    public int TUNE_HOLLY = 3;
    public int TUNE_JINGLEBELLS = 4;
    public int TUNE_NOEL = 5;
    public int TUNE_GODRESTYE = 6;
    public int TUNE_GOODKING = 7;
    public int TUNE_SILENT = 8;
    public int TUNE_DINGDONG = 9;
    public int TUNE_ONCOMEYE = 10;

    /// <summary>
    /// Number of 30-second survival steps already sent to analytics.
    /// </summary>
    private int lastAnalytic = 0;

    private int lastGuy = -1;

    /// <summary>
    /// Two independent light channels. Each blends from lightCol to nextLightCol as its timer runs
    /// down.
    /// </summary>
    private float[] lightChangeTotalTime = new float[2];
    private float[] lightChangeTimer = new float[2];
    private Color[] lightCol = new Color[2];
    private Color[]  nextLightCol = new Color[2];

    private UIControl_Button[] pressControls =new UIControl_Button[4];

    public SingScreen() : base()
    {
        newGameTimer = 2.0f;
        totalTime = 0.0f;
        timeAdjuster = 1.0f;

        buttonLeeway = 1.5f;

        lastGuy = -1;

        buttonXPositions[0] = 550.0f;
        buttonXPositions[1] = 650.0f;
        buttonXPositions[2] = 750.0f;
        buttonXPositions[3] = 850.0f;
        backChangetimer = -1.0f;

        fadeIn = 2.0f;
        fadeLength = 2.0f;

        songSpeedAdjust = 0.3f;
        songButtonAdjust = 5.0f;
        
        // Each call moves nextLightCol into lightCol, so calling twice per channel leaves both the
        // current and the next colour random.
        NextLightChange(0);
        NextLightChange(0);
        NextLightChange(1);
        NextLightChange(1);

	crowdFrame = 0;

	crowdTimer = 1.5f;
	cheerVolume = 0.0f;
	backGroundIdx = -1;

	changeGuy = false;
	guyOff = 0;
	tempMoo = 3;

	showingCrowd = -1;
    crowdControl = null;
	fretboardControl =null;

	lastAnalytic = 0;
    }

	private int showingCrowd = -1;

    /// <summary>
    /// Starts a new fade on one light channel. Channel values are 0..255, because bytes are passed
    /// to the float Color constructor. The fade lasts 0.5–3.5 s, and channel 0 gets 3 s more
    /// (3.5–6.5 s). The timer counts down from the full length, so GetLightColor's fraction goes
    /// from 1 to 0.
    /// </summary>
    public void NextLightChange(int idx)
    {
        lightCol[idx] = nextLightCol[idx];
        nextLightCol[idx] = new Color((byte)game.GeneralRandom.Next(0, 256), (byte)game.GeneralRandom.Next(0, 256), (byte)game.GeneralRandom.Next(0, 256));
        lightChangeTotalTime[idx] = 0.5f + 3.0f * (float)game.GeneralRandom.NextDouble();

		if(idx == 0)
		{
			lightChangeTotalTime[idx] += 3.0f;
		}

        lightChangeTimer[idx] = lightChangeTotalTime[idx];
    }

    /// <summary>
    /// Builds the in-game UI after NewGame clears all controls. It then lays everything out at once
    /// through both update methods.
    /// </summary>
    public void AddStartControls()
    {
        stageControl = UIControlFactory.Instance().CreateControl("Stage_Image") as UIControl_TextureRegion;
        UISystem.AddControl(stageControl);

        UIControl bgCont =  UIControlFactory.Instance().CreateControl("Christmas_Background");
        UISystem.AddControl(bgCont);
        // The backdrop fills the screen height and is raised by a fifth of it.
        bgCont.ScaleUnifomlyToPixels(UnityEngine.Screen.height, UIControl.Axis.VERTICAL);
        bgCont.SetPos(bgCont.GetPos().x, -UnityEngine.Screen.height/5);

		fretboardControl = UIControlFactory.Instance().CreateControl("Image_FretBoard") as UIControl_TextureRegion;
        UISystem.AddControl(fretboardControl);
        
        barBackgroundControl = UIControlFactory.Instance().CreateControl("Image_LifeBar") as UIControl_TextureRegion;
        UISystem.AddControl(barBackgroundControl);

        // Font size grows with screen width, 26 at 480 px plus 30 per 544 px. At 1024 px wide this
        // is 26 + 30 = 56.
        int startSize = (int)(26 + ((UnityEngine.Screen.width - 480) / 544.0f) * 30);

        barFillControl = UIControlFactory.Instance().CreateControl("Image_BarFill") as UIControl_TextureRegion;
        UISystem.AddControl(barFillControl);

        textControl = UIControlFactory.Instance().CreateControl("Time_Display") as UIControl_Text;

        textControl.SetFontSize(startSize);
        UISystem.AddControl(textControl);

        for (int i = 0; i < 4; i++)
        {
            pressControls[i] = UIControlFactory.Instance().CreateControl("Blank_Button") as UIControl_Button;
            string name = "PressButton_" + (i + 1);
            pressControls[i].SetName(name);
            UISystem.AddControl(pressControls[i]);
        }

        UpdateStaticControls();
        UpdateMovingControls();
    }
    
    /// <summary>
    /// Does nothing when a crowd control already exists. Image names are 1-based, so frame 0 loads
    /// Image_Crowd1.
    /// </summary>
    public void AddCrowdControl()
    {
        if(crowdControl != null)
        {
            return;
        }
        
        string crowdImage = "Image_Crowd" + (crowdFrame + 1);
        crowdControl = UIControlFactory.Instance().CreateControl(crowdImage) as UIControl_TextureRegion;
        UISystem.AddControl(crowdControl);
        
        showingCrowd = crowdFrame;
    }
	
	/// <summary>
	/// Clears showingCrowd so the next UpdateMovingControls sees a frame change and rebuilds the
	/// crowd.
	/// </summary>
	public void RemoveCrowdControl()
	{
            if(crowdControl == null)
            {
                return;
            }
        
        UISystem.RemoveControl(crowdControl);
        crowdControl = null;
        
        showingCrowd = -1;
    }
	
	public override void Cleanup()
	{
		RemoveCrowdControl();
	}

    /// <summary>
    /// barBackgroundControl is expected whenever barFillControl exists; AddStartControls creates
    /// both.
    /// </summary>
    public void UpdateBar()
    {
        if (barFillControl != null)
        {
            Rect barFillDimsOrg = barBackgroundControl.GetDimensions();


            // The fill is inset into the bar frame at 5% from the left, 8% from the top, with 90%
            // width and 85% height. Its width is then scaled by life. For example, a 200×40 frame
            // at life 0.5 gives a fill 90 px wide.
            Rect barFillDims = new Rect(barFillDimsOrg.x + barFillDimsOrg.width * 0.05f, barFillDimsOrg.y + barFillDimsOrg.height * 0.08f, barFillDimsOrg.width * 0.9f, barFillDimsOrg.height * 0.85f);


            barFillDims.width = barFillDims.width * scoreLevel;
            barFillControl.SetDimensions(barFillDims);
        }
    }

    /// <summary>
    /// Lays out controls that depend only on screen size. It runs on start and on resolution
    /// change.
    /// </summary>
    public void UpdateStaticControls()
    {
        Rect dims = new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height);

        if (stageControl != null)
        {
            Color col = GetLightingResult(new Color(0.5f, 0.5f, 0.5f), 0.1f, 0.4f);

            stageControl.SetDimensions(dims);
            stageControl.SetColour(col);

            // The 1280×720 art is mapped so that it is not stretched on other aspect ratios. The
            // crowd below uses the same mapping and is pushed down by 15% of the height.
            game.SetNoStretchUVs(stageControl, 1280, 720, UnityEngine.Screen.width, UnityEngine.Screen.height);
        }

        if (crowdControl != null)
        {
            crowdControl.SetDimensions(dims);
            game.SetNoStretchUVs(crowdControl, 1280, 720, UnityEngine.Screen.width, UnityEngine.Screen.height);
            crowdControl.SetPos(crowdControl.GetPos().x, crowdControl.GetPos().y + UnityEngine.Screen.height * 0.15f);
        }

		if (fretboardControl != null)
		{
			fretboardControl.SetDimensions(new Rect(game.GetFretboardStartX (), 0, UnityEngine.Screen.width - game.GetFretboardStartX (), UnityEngine.Screen.height));
		}

		if (scoreBoardControl != null)
		{
			scoreBoardControl.SetDimensions(new Rect(0, -5, game.GetFretboardStartX(), game.GetFretboardStartY() + 10));
		}

		if (textControl != null)
		{
			textControl.SetDimensions(new Rect(0, 0, game.GetFretboardStartX(), 40));
		}

        if (barBackgroundControl != null)
        {
            float width = game.GetFretboardStartX();

            // The bar frame first fits the panel left of the fretboard. If that makes it taller
            // than 15% of the screen, it is shrunk by height instead. It is then centred in the
            // panel, 3% of the height above the bottom.
            barBackgroundControl.ScaleUnifomlyToPixels((int) width, UIControl.Axis.HORIZONTAL);

            if (barBackgroundControl.Height() > UnityEngine.Screen.height * 0.15f)
            {
                barBackgroundControl.ScaleUnifomlyToPixels((int)(UnityEngine.Screen.height * 0.15f), UIControl.Axis.VERTICAL);
            }

            barBackgroundControl.SetPos((game.GetFretboardStartX() - barBackgroundControl.Width()) / 2.0f, UnityEngine.Screen.height - barBackgroundControl.Height() - UnityEngine.Screen.height * 0.03f);
        }
    }

    /// <summary>
    /// Runs every frame. It refreshes the life bar, the tints, the crowd frame and the time/XP
    /// text, then repositions the four lane tap areas and judges their taps.
    /// </summary>
    public void UpdateMovingControls()
    {
        UpdateBar();

        Rect dims = new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height);

        if (stageControl != null)
        {
            Color col = GetLightingResult(new Color(0.7f, 0.7f, 0.7f), 0.1f, 0.4f);
            stageControl.SetColour(col);
        }

        // The crowd art is swapped by removing and recreating the control, then laying it out the
        // same way as in UpdateStaticControls.
        if (showingCrowd != crowdFrame)
        {
            RemoveCrowdControl();
            AddCrowdControl();

            if (crowdControl != null)
            {
                crowdControl.SetDimensions(dims);
                game.SetNoStretchUVs(crowdControl, 1280, 720, UnityEngine.Screen.width, UnityEngine.Screen.height);
                crowdControl.SetPos(crowdControl.GetPos().x, crowdControl.GetPos().y + UnityEngine.Screen.height * 0.15f);
            }
        }

        if (crowdControl != null)
        {
            Color col = GetLightingResult(new Color(0.5f, 0.5f, 0.5f), 0.4f, 0.2f);
            crowdControl.SetColour(col);
        }
        
        if (textControl != null)
        {
            string text = CompetitionScreen.FormatTime(goScore);

            text += "    XP: " + xp;

            // XP is padded with spaces to three characters, so 7 becomes "7  " and 42 becomes "42
            // ".
            if (xp < 100)
            {
                text += " ";
            }

            if (xp < 10)
            {
                text += " ";
            }

            textControl.SetText(text);
        }

		float laneWidth = game.GetFretboardInnerWidth()* 0.25f;

		for (int i = 0; i < 4; i++)
		{
			// Lane i is centred at (0.125 + 0.25·i) of the inner fretboard width, near the bottom
			// of the fretboard. Its tap area is one lane wide and three lanes tall, starting 1.2
			// lanes above that centre.
			Vector2 buttonPos = new Vector2(game.GetFretboardInnerStartX () + (0.125f + 0.25f * i) * game.GetFretboardInnerWidth(), game.GetFretboardStartY() + game.GetFretboardHeight() - laneWidth * 0.65f);
			Rect pressRect = new Rect(buttonPos.x - (laneWidth /2), buttonPos.y - 1.2f * laneWidth, laneWidth, laneWidth * 3);

			pressControls[i].SetDimensions(pressRect);

			// Taps are judged only while no retry popup is open.
			if (retryPopup == null && pressControls[i].IsPressedOnce())
			{
				// A tap hits the first chart entry flagged InRange that needs this lane. Otherwise
				// it goes through the miss path, which may credit it to the following button
				// instead.
				int result = ButtonInRange(i);

				if (result >= 0)
				{
					HitButton(i, result);
				}
				else
				{
					MissedButton(i, false);
					TunePlayer.PlayNote(-1000, 1.0f, 0.0f);
				}
			}
		}

    }

    /// <summary>
    /// Adds both light channels, each scaled to its level, onto a base colour. Channels can exceed
    /// 1; for example, base 0.5 plus a full-red channel at level 0.1 gives red 0.6. Alpha is always
    /// 1.
    /// </summary>
    public Color GetLightingResult(Color baseCol, float level0, float level1)
    {
        Color result = GetLightColor(0, level0);

        Color level1Col = GetLightColor(1, level1);

        Color fin = new Color(result.r + level1Col.r + baseCol.r, result.g + level1Col.g + baseCol.g, result.b + level1Col.b + baseCol.b, 1.0f);


        return fin;
    }

    public Color GetLightColor(int idx, float max)
    {
        // Remaining fraction of the channel's fade, clamped at 0. At 1 the colour is lightCol and
        // at 0 it is nextLightCol. Dividing by 255 turns the 0..255 channels back into the 0..max
        // range.
        float percent = lightChangeTimer[idx] / lightChangeTotalTime[idx];

        if (percent < 0)
        {
            percent = 0;
        }

        float mult = max / 255.0f;

        float r = mult * (percent * lightCol[idx].r + (1 - percent) * nextLightCol[idx].r);
        float g = mult * (percent * lightCol[idx].g + (1 - percent) * nextLightCol[idx].g);
        float b = mult * (percent * lightCol[idx].b + (1 - percent) * nextLightCol[idx].b);


        Color result = new Color(r, g, b, 1.0f);
        return result;
    }

    /// <summary>
    /// Joins num chart files, named fileName plus 0..num-1, into one looping chart. The first pass
    /// reads only each header to sum the lengths and button counts, so the array can be sized. The
    /// second pass loads the buttons and shifts each file's times by the total length of the files
    /// before it.
    /// </summary>
    public void LoadAllButtons(string fileName, int num, float offset)
    {
        int count = 0;
        float pitchSum = 0;
        totalTime = 0;
        numButtons = 0;

        for (int i = 0; i < num; i++)
        {
            string name = fileName + i;
            StreamReader stream = TextAssetStreamReader.Create(name);

            // Each value in a chart file follows a label line, which is read and thrown away. The
            // header is label, length, label, button count.
            string text = stream.ReadLine();
            text = stream.ReadLine();
            float t = (float)System.Convert.ToDouble(text, System.Globalization.CultureInfo.InvariantCulture);

            totalTime += t;
            text = stream.ReadLine();
            text = stream.ReadLine();
            int numButtonsInt = System.Convert.ToInt32(text);

            numButtons += numButtonsInt;

            stream.Close();
        }

        buttons = new MovingButton[numButtons];

        int idx = 0;
        float currentHolder = 0.0f;
        for (int j = 0; j < num; j++)
        {
            string name = fileName + j;
            StreamReader stream = TextAssetStreamReader.Create(name);

            string text = stream.ReadLine();
            text = stream.ReadLine();
            float t = (float)System.Convert.ToDouble(text, System.Globalization.CultureInfo.InvariantCulture);

            text = stream.ReadLine();
            text = stream.ReadLine();
            int numButtonsInt = System.Convert.ToInt32(text);

            for (int i = 0; i < numButtonsInt; i++)
            {
                text = stream.ReadLine();
                text = stream.ReadLine();
                float buttonTime = (float)System.Convert.ToDouble(text, System.Globalization.CultureInfo.InvariantCulture);

                text = stream.ReadLine();
                text = stream.ReadLine();
                int intButtons = System.Convert.ToInt32(text);

                // The lane code is read as decimal digits, last digit for lane 3, and an odd digit
                // sets a lane. For example, 1010 sets lanes 0 and 2.
                bool[] lanes = new bool[4];

                lanes[3] = ((intButtons % 2) == 0) ? false : true;
                intButtons /= 10;

                lanes[2] = ((intButtons % 2) == 0) ? false : true;
                intButtons /= 10;

                lanes[1] = ((intButtons % 2) == 0) ? false : true;
                intButtons /= 10;

                lanes[0] = ((intButtons % 2) == 0) ? false : true;

                buttons[idx] = new MovingButton(lanes, idx);
                buttons[idx].Time = buttonTime + offset + currentHolder;

                int noteOn = 0;

                // One line after the lane code is skipped. Then there is one note line per set
                // lane, in lane order, packed into Notes from index 0.
                text = stream.ReadLine();
                for (int k = 0; k < 4; k++)
                {
                    if (lanes[k])
                    {
                        text = stream.ReadLine();

                        int note = System.Convert.ToInt32(text);
                        buttons[idx].Notes[noteOn++] = note;

                        // Only notes under 100 count toward the mean pitch used for
                        // songNoteAdjust.
                        if (note < 100)
                        {
                            count++;
                            pitchSum += game.ConvertNoteToPitch(note);
                        }
                    }
                }

                idx++;
            }

            currentHolder += t;
            stream.Close();
        }

        if (count > 0)
        {
            // songNoteAdjust is -12 times the mean converted pitch, truncated toward zero. A mean
            // of 0.25 gives -3. With no counted notes it is 0.
            float meanPitch = pitchSum / count;
            int semitones = (int)(-12.0f * meanPitch);            
            songNoteAdjust = semitones;
        }
        else
        {
            songNoteAdjust = 0.0f;
        }
    }

    /// <summary>
    /// Loads one chart file in the same format as LoadAllButtons. The chart length comes straight
    /// from its header.
    /// </summary>
    public void LoadButtons(string fileName, float offset)
    {
        int count = 0;
        float pitchSum = 0;
        StreamReader stream = TextAssetStreamReader.Create(fileName);

        string text = stream.ReadLine();
        text = stream.ReadLine();
        totalTime = (float)System.Convert.ToDouble(text, System.Globalization.CultureInfo.InvariantCulture);

        text = stream.ReadLine();
        text = stream.ReadLine();
        numButtons = System.Convert.ToInt32(text);

        buttons = new MovingButton[numButtons];

        for (int i = 0; i < numButtons; i++)
        {
            text = stream.ReadLine();
            text = stream.ReadLine();
            float buttonTime = (float)System.Convert.ToDouble(text, System.Globalization.CultureInfo.InvariantCulture);

            text = stream.ReadLine();
            text = stream.ReadLine();
            int intButtons = System.Convert.ToInt32(text);

            bool[] lanes = new bool[4];

            lanes[3] = ((intButtons % 2) == 0) ? false : true;
            intButtons /= 10;

            lanes[2] = ((intButtons % 2) == 0) ? false : true;
            intButtons /= 10;

            lanes[1] = ((intButtons % 2) == 0) ? false : true;
            intButtons /= 10;

            lanes[0] = ((intButtons % 2) == 0) ? false : true;


            buttons[i] = new MovingButton(lanes, i);
            buttons[i].Time = buttonTime + offset;

            int noteOn = 0;

            text = stream.ReadLine();
            for (int j = 0; j < 4; j++)
            {
                if (lanes[j])
                {
                    text = stream.ReadLine();

                    int note = System.Convert.ToInt32(text);
                    buttons[i].Notes[noteOn++] = note;

                    if (note < 100)
                    {
                        count++;
                        pitchSum += game.ConvertNoteToPitch(note);
                    }
                }
            }
        }

        if (count > 0)
        {
            float meanPitch = pitchSum / count;
            int semitones = (int)(-12.0f * meanPitch);

            songNoteAdjust = semitones;
        }
        else
        {
            songNoteAdjust = 0.0f;
        }

        stream.Close();
    }

    #region Game

    public override void OnScreenResChanged()
    {
        UpdateStaticControls();
    }

    /// <summary>
    /// Losing focus or pausing during a run ends it. The popup check keeps Dead from running twice.
    /// </summary>
    public override void OnApplicationFocus(bool gain)
    {
        if (!gain && retryPopup == null)
        {
            Dead();
        }
    }

    public override void OnApplicationPause(bool start)
    {
        if (start && retryPopup == null)
        {
            Dead();
        }
    }

    /// <summary>
    /// Resets everything for a run and loads the chart before NextButton, which reads buttons. The
    /// start time is taken last, so the time spent loading is not counted as survival.
    /// </summary>
    public void NewGame(int tune, int guy, SongConfig songConfig, string name)
    {
		sellShown = false;
        xp = 0;
        thisConfig = songConfig;
        charName = name;
        lastAnalytic = 0;

		Analytics.LogEvent("New Game");

        UISystem.RemoveAllControls();

        TunePlayer.The().CurrentTune = tune;
        TunePlayer.The().CurrentNoise = guy;
        TunePlayer.The().hitSoundName = songConfig.hitSound;
        TunePlayer.The().playOver = (songConfig.playOver > 0);

        charIdx = guy;

        theGuy.CurrentPerson = guy;
        backGroundIdx = -1;
        backChangetimer = -1;
        showingCrowd = -1;

        SoundManager.The().ClearTimers();

        // Players whose best survival time is under 35 seconds hear the intro voice with the volume
        // lowered.
        if (UnityEngine.PlayerPrefs.GetFloat("BestAnyTime", 0.0f) < 35.0f)
        {
            SoundManager.The().PlayVoice(SoundManager.PART_INTRO);
            SoundManager.The().ChangeVolume(0.1f, 0.5f);
        }

        float offset = 0;

        currentCompressor = 1.2f;
        compressorPerSec = 0.0025f;
        minCompressor = 0.65f;
        maxCompressor = 1.0f;

        currentUseCompressor = 1.0f;

        offset = (float)songConfig.offset;
        timeAdjuster = (float)songConfig.timeAdjuster;
        songButtonAdjust = (float)songConfig.songButtonAdjust;
        timeAdjusterPerSec = (float)songConfig.timeAdjusterPerSec;

		UnityEngine.Debug.Log("offset=" + offset + " timeAdjuster=" + timeAdjuster + " songButtonAdjust=" + songButtonAdjust);

        // Tune numbers above 10 load all eleven chart files as one medley.
        if (tune > 10)
        {
            string fileName = "Tunes/TuneButtons";

            songNoteAdjust = 0.0f;
            LoadAllButtons(fileName, 11, offset);
        }
        else
        {
            string fileName = "Tunes/TuneButtons" + tune;

            songNoteAdjust = 0.0f;
            LoadButtons(fileName, offset);
        }

        goScore = 0;
        // Life starts full, both shown and target.
        scoreLevel = 1.0f;
        scoreTargetLevel = 1.0f;
        currentLoopTime = 0.0f;
        newGameTimer = 0.0f - 100.0f;
        retryPopup = null;

        bTrialKilled = false;        
        
        game.ParticleManager.RemoveAllParticles();

        // -1 makes the first NextButton select entry 0, with nextNext at 1.
        nextButton = -1;

        NextButton();

        missTimers[0] = -1.0f;
        missTimers[1] = -1.0f;
        missTimers[2] = -1.0f;
        missTimers[3] = -1.0f;

        cheerVolume = CHEER_VOLUME;
        CheckAndPlaybackground(3);

        FadeIn(1.1f, -1);


        theGuy.RemoveControl();
        theGuy.AddControl();


        Color col = GetLightingResult(new Color(0.8f, 0.8f, 0.8f), 0.1f, 0.1f);
        theGuy.UpdateControl(col);

        AddStartControls();

        // TickCount is in milliseconds, so this is seconds.
        goStartTime = 0.001f * System.Environment.TickCount;

    }

    /// <summary>
    /// Returns true after adding at most one popup: base checks first, then stars, then the sell
    /// doubler.
    /// </summary>
    public override bool CheckCoinPopups()
    {
        int idx = theGuy.CurrentPerson;

        if (CheckBaseCoinPopups ())
        {
            return true;
        }

        int starCountTime = game.CalcStarCountTime(goScore, idx);
        int starsPayed = UnityEngine.PlayerPrefs.GetInt("StarsPayed_" + idx, 0);

        if (starCountTime > starsPayed)
        {
            int amount = 0;

            // Each newly earned star y (0-based) pays (y + 1)·10. Going from 1 paid star to 3 pays
            // 20 + 30 = 50. The stored count stops the same stars from being paid again.
            for (int y = starsPayed; y < starCountTime; y++)
            {
                amount += (y + 1) * 10;
            }

            string text = "Got " + starCountTime + " Stars";
            text += "\n With " + charName;
            AddCoinPopup(text, amount);

            UnityEngine.PlayerPrefs.SetInt("StarsPayed_" + idx, starCountTime);

            return true;
        }

        if (CheckSellDoubler ())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Saves the run's results, then opens the retry popup. The open popup halts gameplay in
    /// Update.
    /// </summary>
    public void Dead()
    {
		Analytics.LogEvent("Died");

        bLastHighscore = false;

        int tune = TunePlayer.The().CurrentTune;
        int idx = theGuy.CurrentPerson;

        if (goScore > UnityEngine.PlayerPrefs.GetFloat("BestCharTime_" + idx, 0.0f))
        {
            bLastHighscore = true;
            UnityEngine.PlayerPrefs.SetFloat("BestCharTime_" + theGuy.CurrentPerson, goScore);
        }

        if (goScore > UnityEngine.PlayerPrefs.GetFloat("BestAnyTime", 0.0f))
        {
            UnityEngine.PlayerPrefs.SetFloat("BestAnyTime", goScore);
        }

        int day = DateTime.Now.DayOfYear;
        UnityEngine.PlayerPrefs.SetInt("LastPlayedDay_" + idx, day);

        int level = UnityEngine.PlayerPrefs.GetInt("CharacterLevel_" + idx, 1);
        int currentXP = UnityEngine.PlayerPrefs.GetInt("CharacterXP_" + idx, 0);
        int finalXP = currentXP + xp;

        int xpTarget = game.CalcXPTargetFromLevel(level);

        // On reaching the level target, the level goes up and stored XP restarts at 0, with any
        // excess dropped. The heading then shows target/target. For example, at level 2 with
        // target 100, 80 + 30 gives level 3, stored 0, shown "100/100".
        if (finalXP >= xpTarget)
        {
            finalXP = xpTarget;
            UnityEngine.PlayerPrefs.SetInt("CharacterXP_" + idx, 0);
            int newLevel = level + 1;

            UnityEngine.PlayerPrefs.SetInt("CharacterLevel_" + idx, newLevel);
        }
        else
        {
            UnityEngine.PlayerPrefs.SetInt("CharacterXP_" + idx, finalXP);
        }

        string timeString = FormatTime(goScore);


        cheerVolume = CHEER_VOLUME;
        CheckAndPlaybackground(3);

        string heading = "   " + charName + " Did Well!";

        if (bLastHighscore)
        {
            heading = "Best Time For " + charName + "!!";
        }

        heading += "\n Experience Gained: " + xp;
        heading += "\n Level Progress: " + finalXP + "/" + xpTarget;

        retryPopup = new RetryPopup(heading, timeString, goScore, false, false, charIdx);
        theGuy.Going = false;
    }

    /// <summary>
    /// next = true is a chart-driven miss, called for each unhit lane of an overdue button; it arms
    /// that lane's miss window. next = false is a tap with no button in range.
    /// </summary>
    public void MissedButton(int type, bool next)
    {
        float dist = 0;

        if (next)
        {
            int iterations = 0;
            float time = buttons[nextButton].Time;

            dist = (time - currentLoopTime) + (totalTime * iterations);

            if (dist > 0.5f * totalTime)
            {
                iterations = -1;
            }
            else if (dist < -0.5f * totalTime)
            {
                iterations = 1;
            }

            dist = (time - currentLoopTime) + (totalTime * iterations);

            missTimers[type] = CANT_MISS_TIME;
        }
        else
        {
            // When the button after next needs this lane and is already within leeway, the tap
            // skips ahead. The current button's unhit lanes count as misses, and the tap counts as
            // a hit on the new next button.
            if (CheckSkip(type))
            {
                for (int i = 0; i < 4; i++)
                {
                    if (nextRequirements[i])
                    {
                        MissedButton(i, true);
                    }
                }

                NextButton();
                HitButton(type, nextButton);
                return;
            }
            else
            {
                // Stray taps during a lane's miss window are ignored entirely.
                if (missTimers[type] > 0)
                {
                    return;
                }
            }
        }


        // A cross particle rises from the hit line at 84% of the screen height.
        Vector2 buttonPos = new Vector2(game.GetFretboardInnerStartX () + (0.125f + 0.25f * type) * game.GetFretboardInnerWidth(), UnityEngine.Screen.height * 0.84f);
        Vector2 target = buttonPos + new Vector2(0, UnityEngine.Screen.height * 0.2f);

        Particle2D p = new Particle2D(game.ParticleManager, buttonPos, target, 3.0f, "Cross_Image", game.GetFretboardInnerWidth() * 0.125f, game.GetFretboardInnerWidth() * 0.125f);
        game.ParticleManager.AddParticle(p, 1);

        scoreTargetLevel -= LIFE_LOSS_PER_MISS;

        theGuy.Going = true;

        cheerVolume = CHEER_VOLUME;
        CheckAndPlaybackground(3);

    }

    /// <summary>
    /// Hits lane type of chart entry but. Notes are packed by set lanes, so the note index is the
    /// number of required lanes before this one. For example, with lanes 0 and 2 required, hitting
    /// lane 2 uses Notes[1].
    /// </summary>
    public void HitButton(int type, int but)
    {
        int idx = 0;

        for (int i = 0; i < type; i++)
        {
            if (buttons[but].Requires[i])
            {
                idx++;
            }
        }

        int note = buttons[but].Notes[idx];

        float pan = 2;
        float volume = 1.0f;

        TunePlayer.PlayNote(note, volume, pan + songNoteAdjust);

        float dist = 0;
        int iterations = 0;
        float time = buttons[but].Time;

        dist = (time - currentLoopTime) + (totalTime * iterations);

        if (dist > 0.5f * totalTime)
        {
            iterations = -1;
        }
        else if (dist < -0.5f * totalTime)
        {
            iterations = 1;
        }

        dist = (time - currentLoopTime) + (totalTime * iterations);



        Vector2 buttonPos = new Vector2(game.GetFretboardInnerStartX () + (0.125f + 0.25f * type) * game.GetFretboardInnerWidth(), UnityEngine.Screen.height * 0.84f);
        Vector2 target = buttonPos + new Vector2(0, UnityEngine.Screen.height * 0.2f);

        Particle2D p = new Particle2D(game.ParticleManager, buttonPos, target, 3.0f, "Tick_Image", game.GetFretboardInnerWidth() * 0.125f, game.GetFretboardInnerWidth() * 0.125f);
        game.ParticleManager.AddParticle(p, 1);

        // The lane is cleared in nextRequirements, and the game advances once no lane of the next
        // button is left.
        nextRequirements[type] = false;

        bool next = false;

        for (int i = 0; i < 4; i++)
        {
            next |= nextRequirements[i];
        }

        if (!next)
        {
            NextButton();
        }

        scoreTargetLevel += LIFE_GAIN_PER_HIT;

        if (scoreTargetLevel > 1.0f)
        {
            scoreTargetLevel = 1.0f;
        }

        xp++;

        theGuy.Going = true;
        theGuy.OnPressed();

        // Switches to the cheering track only while the shown life is above 0.9.
        if (scoreLevel > 0.9f)
        {
            if (backGroundIdx != 0)
            {
                cheerVolume = CHEER_VOLUME;
                CheckAndPlaybackground(2);
            }
        }

    }

    /// <summary>
    /// Expects a loaded chart with at least one entry. Both indices wrap to 0 past the end.
    /// </summary>
    public void NextButton()
    {
        nextButton++;

        if (nextButton >= numButtons)
        {
            nextButton = 0;
        }

        for (int i = 0; i < 4; i++)
        {
            nextRequirements[i] = buttons[nextButton].Requires[i];
        }

        nextNext = nextButton + 1;

        if (nextNext >= numButtons)
        {
            nextNext = 0;
        }

        for (int i = 0; i < 4; i++)
        {
            nextNextRequirements[i] = buttons[nextNext].Requires[i];
        }

    }

    /// <summary>
    /// Moves the shown life toward the target by at most 0.2 per second, so a drop from 1.0 to 0.9
    /// takes 0.5 s. The run ends once life falls below 0.01.
    /// </summary>
    public void CheckScoreLevel(float dt)
    {
        float dif = scoreTargetLevel - scoreLevel;

        float maxChange = 0.2f * dt;

        if (dif > maxChange)
        {
            dif = maxChange;
        }

        if (dif < -maxChange)
        {
            dif = -maxChange;
        }

        scoreLevel += dif;

        if (scoreLevel < 0.01f)
        {
            Dead();
        }


    }

    /// <summary>
    /// Signed distance of nextNext from the clock, taking the wrap into account. With totalTime 60,
    /// clock 58 and the button at 1, dif is -57, which becomes 3. It is scaled by songButtonAdjust
    /// but not by the compressor, unlike GetCheckTime.
    /// </summary>
    public float GetCheckNextNextTime()
    {
        float time = buttons[nextNext].Time;
        float dif = time - currentLoopTime;

        if (dif > 0.5f * totalTime)
        {
            dif = -(totalTime - dif);
        }
        else if (dif < -0.5f * totalTime)
        {
            dif = totalTime + dif;
        }

        return dif * songButtonAdjust;
    }
    public float GetCheckTime()
    {
        float time = buttons[nextButton].Time;
        float dif = time - currentLoopTime;

        if (dif > 0.5f * totalTime)
        {
            dif = -(totalTime - dif);
        }
        else if (dif < -0.5f * totalTime)
        {
            dif = totalTime + dif;
        }

        return dif * songButtonAdjust * currentUseCompressor;
    }

    public float GetCheckTime(int button)
    {
        float time = buttons[button].Time;
        float dif = time - currentLoopTime;

        if (dif > 0.5f * totalTime)
        {
            dif = -(totalTime - dif);
        }
        else if (dif < -0.5f * totalTime)
        {
            dif = totalTime + dif;
        }

        return dif * songButtonAdjust * currentUseCompressor;
    }

    /// <summary>
    /// Returns the lowest array index that needs lane id and is flagged InRange, or -1 if there is
    /// none.
    /// </summary>
    public int ButtonInRange(int id)
    {
        for (int i = 0; i < numButtons; i++)
        {
            if (buttons[i].Requires[id] && buttons[i].InRange)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// False once the next button is more than buttonLeeway scaled units past the line. At
    /// songButtonAdjust 5 and compressor 1, that is 0.3 song seconds late.
    /// </summary>
    public bool CheckCurrentButtonOK()
    {
        float time = GetCheckTime();

        if (time < -buttonLeeway)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True when the button after next is less than buttonLeeway ahead, or is already behind, and
    /// needs this lane.
    /// </summary>
    public bool CheckSkip(int button)
    {
        if (nextNext < 0)
        {
            return false;
        }

        float time = GetCheckNextNextTime();

        bool result = (time < buttonLeeway);

        if (!result)
        {
            return false;
        }

        if (!nextNextRequirements[button])
        {
            return  false;
        }

        return true;
    }


    public void CheckButtonPresses()
    {
        if (nextButton < 0)
        {
            return;
        }

        float time = GetCheckTime();
        bool big = (time < buttonLeeway);
    }

    /// <summary>
    /// Advances the chart each frame. It skips buttons that are too late, then redraws every button
    /// from nextButton forward that lies within the fade distance.
    /// </summary>
    public void UpdateButtons(float elapsed)
    {
        currentCompressor -= elapsed * compressorPerSec;
        currentUseCompressor = currentCompressor;

        if (currentUseCompressor > maxCompressor)
        {
            currentUseCompressor = maxCompressor;
        }

        if (currentUseCompressor < minCompressor)
        {
            currentUseCompressor = minCompressor;
        }

        // The song clock runs at timeAdjuster × 0.3 of real time, so 1 real second is 0.3 song
        // seconds at speed 1.
        currentLoopTime += elapsed * timeAdjuster * songSpeedAdjust;

        while (currentLoopTime > totalTime)
        {
            currentLoopTime -= totalTime;
        }

        CheckButtonPresses();

        // Overdue buttons are charged as misses and skipped, as many as needed in a single frame.
        while (!CheckCurrentButtonOK())
        {
            for (int i = 0; i < 4; i++)
            {
                if (nextRequirements[i])
                {
                    MissedButton(i, true);
                }
            }

            NextButton();
        }

        // All button controls are removed and only the visible ones are re-added below.
        for (int j = 0; j < numButtons; j++)
        {
            buttons[j].RemoveControls();
        }

        if (nextButton < 0)
        {
            return;
        }

        int idx = nextButton;

        // iterations picks the loop copy nearest the clock, so a button just past the wrap point
        // shows as ahead rather than a full loop away.
        int iterations = 0;
        float time = buttons[nextButton].Time;

        float dist = (time - currentLoopTime) + (totalTime * iterations);

        if (dist > 0.5f * totalTime)
        {
            iterations = -1;
        }
        else if (dist < -0.5f * totalTime)
        {
            iterations = 1;
        }

        dist = (time - currentLoopTime) + (totalTime * iterations);
        dist *= songButtonAdjust * currentUseCompressor;

        while (dist < MAX_BUTTON_OFFSET_FADE)
        {
            float fadeAmount = 1.0f;

            if (dist > MAX_BUTTON_OFFSET)
            {
                fadeAmount = 1 - ((dist - MAX_BUTTON_OFFSET) / (MAX_BUTTON_OFFSET_FADE - MAX_BUTTON_OFFSET));
            }

            if(fadeAmount > 0.0001f)
            {
                buttons[idx].AddControls();
            }

            for (int i = 0; i < 4; i++)
            {
                if (buttons[idx].Requires[i])
                {
                    // Vertical position follows the scaled distance; see Y_POS_PER_OFFSET for
                    // worked values.
                    Vector2 buttonPos = new Vector2(game.GetFretboardInnerStartX() + (0.125f + 0.25f * i) * game.GetFretboardInnerWidth(), UnityEngine.Screen.height * (1.0f - (0.16f + (Y_POS_PER_OFFSET * dist))));
                    buttons[idx].UpdateControl(i, buttonPos, game.GetFretboardInnerWidth() * 0.25f, fadeAmount);


                    if (dist < buttonLeeway)
                    {
                        buttons[idx].InRange = true;
                    }
                }
            }

            idx++;

            // Past the last entry the walk continues from entry 0 in the next loop, so those times
            // are offset by one more totalTime.
            if (idx >= numButtons)
            {
                idx = 0;
                iterations ++;
            }

            time = buttons[idx].Time;
            dist = (time - currentLoopTime) + (totalTime * iterations);
            dist *= songButtonAdjust * currentUseCompressor;
        }
    }

    /// <summary>
    /// A request is dropped, not queued, when that track is already requested or the 3 s cooldown
    /// is running. The crossfade takes 1 s, or 2.5 s when track 3 is playing.
    /// </summary>
    public void CheckAndPlaybackground(int idx)
    {
        if (backGroundIdx == idx)
        {
            return;
        }

        if (backChangetimer > 0)
        {
            return;
        }

        float time = 1.0f;

        if (idx == 2)
        {
            time = 1.0f;
        }

        if (SoundManager.The().playingBackIdx == 3)
        {
            time = 2.5f;
        }

        SoundManager.The().PlayBackground(idx, time, cheerVolume, true);

        backChangetimer = 3.0f;
        backGroundIdx = idx;
    }

    /// <summary>
    /// Releases the screen's controls and unused assets. It then restarts with the same tune,
    /// character and config when bAgain is set, and otherwise leaves to the zoo.
    /// </summary>
    public override void OnFadedOut(int option)
    {
        base.OnFadedOut(option);

        Cleanup();
        
        UISystem.RemoveAllControls();

        UnityEngine.Resources.UnloadUnusedAssets();
        GC.Collect();

        if (bAgain)
        {
            NewGame(TunePlayer.The().CurrentTune, TunePlayer.The().CurrentNoise, thisConfig, charName);
        }
        else
        {
            game.GoToZoo(100.0f, true);
        }
    }

    public override bool Update(float elapsed)
    {
        // The cooldown and speed-up keep running while the popup is open.
        if (backChangetimer > 0)
        {
            backChangetimer -= elapsed;
        }

        timeAdjuster += timeAdjusterPerSec * elapsed;

        // With the popup open, gameplay is frozen, and the popup updates only after the fade-out
        // has finished.
        if (retryPopup != null)
        {
            if (fadeOutTime <= 0)
            {
                retryPopup.Update(elapsed);
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                if (missTimers[i] > 0)
                {
                    missTimers[i] -= elapsed * timeAdjuster;
                }
            }

            goScore = 0.001f * System.Environment.TickCount - goStartTime;

            // Logs one analytics event for each 30-second step of survival, at 30, 60 and so on.
            int current = (int)(goScore / 30);

            if(current > lastAnalytic)
            {
                lastAnalytic = current;

                string analyticEvent = "â€‹SurvivedSeconds_" + (30 * current);

				Analytics.LogEvent(analyticEvent);
            }

            // When a light channel's timer passes zero, it starts a new fade.
            for (int i = 0; i < 2; i++)
            {
				lightChangeTimer[i] -= elapsed;

                if (lightChangeTimer[i] < 0)
                {
                    NextLightChange(i);
                }
            }

            UpdateButtons(elapsed);
            CheckScoreLevel(elapsed);
        }

        game.ParticleManager.UpdateAllParticles(elapsed);

        Color col = GetLightingResult(new Color(0.8f, 0.8f, 0.8f), 0.2f, 0.1f);
        theGuy.Update(elapsed, col);

        UpdateMovingControls();
        UpdateCrowdIdx(elapsed);   
        return base.Update(elapsed);
    }

    /// <summary>
    /// While the cheering track plays, the crowd art flips between frames 1 and 2. The flip
    /// interval is 1.1 s until 50 s of survival, then 0.3 + 0.8·(150 - score)/100, so 0.7 s at 100
    /// s and 0.3 s from 150 s on. Any other track shows frame 0.
    /// </summary>
    public void UpdateCrowdIdx(float elapsed)
    {
        if (backGroundIdx == 2)
        {
            crowdTimer -= elapsed;

            if (crowdTimer < 0.0f)
            {
                crowdTimer = 1.1f;

                if (goScore > 50.0f)
                {
                    float val = (150.0f - goScore) / 100.0f;

                    if (val < 0)
                    {
                        val = 0.0f;
                    }

                    crowdTimer = 0.3f + val * 0.8f;
                }

                if (crowdFrame > 1)
                {
                    crowdFrame = 1;
                }
                else
                {
                    crowdFrame = 2;
                }
            }
        }
        else
        {
            crowdFrame = 0;
        }


    }

    #endregion
}
