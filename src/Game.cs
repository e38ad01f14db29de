/*
 * Sets up saved preferences, the music list, level data, a particle manager and a fixed set of
 * screens when the scene starts, then drives whichever screen is current from Unity's Update,
 * OnGUI, focus and pause callbacks. Screens live in static fields and only ActivateScreen switches
 * between them, so every Goto/Start helper goes through the same deactivate-then-activate step.
 * PlayerPrefs is the shared store: the debug menu options write keys that star scoring, analytics
 * and the zoo rating read back. Static helpers turn numbers into stars, XP targets, fretboard
 * layout, pitches, score text and moods. Messenger is a separate base class whose virtual handlers
 * do nothing until overridden.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Priralin;
/** base class messaging */
public class Messenger
{
    public const int Flag_MoveCamera = 1;
    public const int Flag_Close = 1;
    /// <summary>
    /// Both handlers are empty virtual methods, so a subclass overrides only the callbacks it needs
    /// and inherits no behaviour for the rest.
    /// </summary>
    public virtual void ButtonClicked(int button, Messenger clicker) { }
    public virtual void SureResult(bool bResult, int passParam) { }
}

public class game : MonoBehaviour
{
    /// <summary>
    /// Passed to the ParticleManager2D constructor in Start.
    /// </summary>
    public const int NUM_PARTICLE_LAYERS = 2;
    public const int MAX_STARS = 3;
    private static ParticleManager2D particleManager;

    public bool CHEAT = false;

    public bool OffDueToTrial = false;
    public Priralin.UI uiRoot;
    public Priralin.UIControl_DrawCall ui;

    /// <summary>
    /// Assigned in the constructor so static code can reach the live instance; if more than one
    /// game object is constructed, the last one wins.
    /// </summary>
    public static game The;
        
    /// <summary>
    /// PUBLIC
    /// </summary>
    public static bool DEV_SETUP = false;
    public static bool FORCE_TRIAL = false;//fake out trial mode in release mode
    public static bool SOUND_OFF = false;
    public static bool MUSIC_OFF = false;
    public static bool COMENTRY_OFF = false;
    public static bool CANT_DIE = false;
    public static bool SLOW_DIE = false;
    public static bool TEST_HIGHSCORETABLE = false;
    public static bool ENABLE_CHEAT = false;
    public static bool EXCEPTION_HANDLER_OFF = false;

    public static float MUSIC_VOLUME = 0.3f;
    public static float JUMP_MUSIC_VOLUME = 0.3f;
    public static float JUMP_SFX_VOLUME = 0.3f;
    public static bool NO_PLAYER_PREF_TEXT = true;
    public static int SKIP_LOOP = 0;
    
    public static int MAX_SCORES_PER_LIST = 1000;
    public static int BASE_XP = 100;
    public static float XP_INCREASE = 1.4f;
    /// <summary>
    /// Start compares this with the stored Prefs_Version and wipes every saved preference when the
    /// stored value is lower, so raising it resets all player data on the next launch.
    /// </summary>
    public static int PREFS_VERSION = 3;
    public static string HIGHSCORES_FILE = "RocksHighScores01.sav";
    
    /// <summary>
    /// PRIVATE
    /// </summary>
        
    private static LoadingScreen loadingScreen = null;
    private static StoreScreen storeScreen = null;
    private static ZooScreen zooScreen = null;
    private static SingScreen mainScreen = null;
    public static SingScreen MainScreen
    {
        get { return mainScreen; }
    }
    private static IAPScreen iapScreen = null;
    private static GameScreen currentScreen = null;
    public static GameScreen CurrentScreen
    {
        get { return currentScreen; }
    }

    public static ParticleManager2D ParticleManager {
        get { return particleManager; }
    }

    private static ChooseScreen chooseScreen = null;
    
    public static JumpScreen jumpScreen = null;
    
    public static CampaignProgressScreen campaignScreen = null;
    
    /// <summary>
    /// Both generators use the same fixed seed, so their sequences repeat from run to run, and
    /// keeping them separate stops draws from one shifting the other.
    /// </summary>
    public static System.Random GeneralRandom = new System.Random(1984);
    public static System.Random CheckRandom = new System.Random(1984);
    
    /// <summary>
    /// Last screen size seen; Start fills these and CheckScreenRes compares them every frame.
    /// </summary>
    private int _scx;
    private int _scy;

	private static int currentSong = 0;

    public static int CurrentSong {
        get { return currentSong; }
    }

    public game()
    {
        The = this;
        currentScreen = null;
        storeScreen = null;
        CHEAT = false;
    }
    

    private void InitialiseABTests()
    {
        // The group is chosen once and then kept, but Start calls this after any prefs wipe, so a
        // version bump puts the player back into a fresh random group.
        if (!PlayerPrefs.HasKey("ABUser"))
        {
            if (Random.value > 0.5f)
                PlayerPrefs.SetString("ABUser", "_A");
            else
                PlayerPrefs.SetString("ABUser", "_B");
        }
    }


    private static int nextBackground = -1;
    public static int jumpGraphics = 0;
    public static int jumpPlatform = 0;
    /// <summary>
    /// Walks the background list as 0, 1, 4, 0, 1, 4, and so on, so indices 2, 3 and 5 are never
    /// chosen here; nextBackground starts at -1, which makes the very first call play index 0 with
    /// a second argument of 0 instead of 0.5.
    /// </summary>
    public static void PlayNextBackground(float vol)
    {
        if (nextBackground < 0)
        {
            nextBackground = 0;
            SoundManager.The().PlayBackground(nextBackground, 0, vol);
        }
        else
        {
            // Index 0 is played 0.1 quieter on every pass after the first.
            if (nextBackground == 0)
                vol -= 0.1f;
            SoundManager.The().PlayBackground(nextBackground, 0.5f, vol);
        }

        // Moving from 1 to 2 jumps to 4, and moving past 4 wraps to 0, which gives the three-entry
        // cycle.
        nextBackground++;
        if (nextBackground == 2)
            nextBackground = 4;
        if (nextBackground > 4)
            nextBackground = 0;
    }

    /// <summary>
    /// Upper bound on character indices checked by GetZooRating.
    /// </summary>
    public int MAX_MONSTERS = 30;

    /// <summary>
    /// Returns the number of owned characters times the sum of their levels, with a level
    /// defaulting to 1 when no level is saved; for example, owning two characters at levels 3 and 1
    /// gives 2 × 4 = 8.
    /// </summary>
    public int GetZooRating()
    {
        int numMonsters = 0;
        int levelSum = 0;

        for (int i = 0; i < MAX_MONSTERS; ++i)
        {
            if (PlayerPrefs.HasKey("Character_Owned" + i))
            {
                numMonsters++;
                levelSum += PlayerPrefs.GetInt("CharacterLevel_" + i, 1);
            }
        }

        int totalMonsters = PlayerPrefs.GetInt("Total_Characters", 0);
        // Raises the stored total one step at a time and logs an event for each step, so going
        // from 1 to 3 owned characters logs the _2 and _3 events; the stored total never goes down
        // here.
        while (totalMonsters < numMonsters)
        {
            ++totalMonsters;
            PlayerPrefs.SetInt("Total_Characters", totalMonsters);
            Analytics.LogEvent("CharactersOwned_" + totalMonsters +  PlayerPrefs.GetString("ABUser"));
        }
        return numMonsters * levelSum;
    }

    public LevelInfo[] levelInfos;
    void Start()
    {
        _scx = Screen.width;
        _scy = Screen.height;
        // A missing key reads as 0, so a fresh install also passes the check and runs DeleteAll.
        int prefsVersion = PlayerPrefs.GetInt("Prefs_Version", 0);
        if (prefsVersion < PREFS_VERSION)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("Prefs_Version", PREFS_VERSION);
        }

        // Runs after the possible wipe so that the A/B key exists again before anything reads it.
        InitialiseABTests();

        Application.targetFrameRate = 60;
        useGUILayout = false;
        UISystem.Initialise();

        SoundManager sm = SoundManager.The();
        // PlayNextBackground picks from these slots by index.
        sm.BackgroundNames = new string[6];
        sm.BackgroundNames[0] = "Music/AdventuresOfChampions";
        sm.BackgroundNames[1] = "Music/PartyCity";
        sm.BackgroundNames[2] = "Sounds/Crowd0";
        sm.BackgroundNames[3] = "Sounds/Crowd1";
        sm.BackgroundNames[4] = "Music/ToughToCrack";
        sm.BackgroundNames[5] = "Music/TowardsTheLight";

        string s;
        s = Content.LoadText("Config/LevelsConfig");
        
        // levelInfos stays null when the config text is missing or empty.
        if (s != null && s.Length > 0) {
            levelInfos = JsonMapper.ToObject<LevelInfo[]>(s);
        }      

        particleManager = new ParticleManager2D(NUM_PARTICLE_LAYERS);               

        // Every screen field is created and initialised here, and the static navigation methods
        // dereference these fields directly, so those methods must not be called before Start has
        // run.
        mainScreen = new SingScreen();
        mainScreen.Init();
        
        jumpScreen = new JumpScreen();
        jumpScreen.Init();
        
        campaignScreen = new CampaignProgressScreen();
        campaignScreen.Init();
        
        storeScreen = new StoreScreen();
        storeScreen.Init();
        
		zooScreen = new ZooScreen();
		zooScreen.Init();

        loadingScreen = new LoadingScreen();
        loadingScreen.Init();
		       
        iapScreen = new IAPScreen();
        iapScreen.Init();

        chooseScreen = new ChooseScreen();
        chooseScreen.Init();
        
		// currentScreen is still null at this point, so the loading screen is activated without
		// any deactivate call.
		ActivateScreen(loadingScreen);

        // Makes the first Update register the debug menu options.
        firstUpdate = true;
                
        Priralin.ConfigFileContents contents = Priralin.ConfigFileParser.ParseTextResource("Config/MWConfig", null);
        Middleware.Init(contents, AppStore.OneOneStore);
        InitialiseIAPS();
        
        InitUI();
    }

    /// <summary>
    /// Quaternion.Euler takes degrees, so rotation is a Z-axis angle in degrees applied as local
    /// rotation; a draw call without a game object is left untouched.
    /// </summary>
    public static void RotateDrawcall(Priralin.UIControl_DrawCall draw, float rotation)
    {
        if (draw.GetGameObject() == null)
            return;

        Quaternion newRot;
        newRot = Quaternion.Euler(new Vector3(0, 0, rotation));
        draw.GetGameObject().transform.localRotation = newRot;
    }

    /// <summary>
    /// The configs are registered before the root draw call is created by name, because that name
    /// is resolved through the registered configs.
    /// </summary>
    private void InitUI() {
        Priralin.UISystem.RegisterConfig("NewUI/UIBase");
        Priralin.UISystem.RegisterConfig("NewUI/UIRewards");
        Priralin.UISystem.RegisterConfig("NewUI/UICampaignProgress");
        
        uiRoot = new UI();

        ui = Priralin.UISystem.CreateControl<Priralin.UIControl_DrawCall>("rootDrawCall");
        uiRoot.Add(ui, true);
    }  
    
    /// <summary>
    /// Each debug option follows the same pattern: it reads its pref, changes it only when pressed
    /// is true, and always returns the label. The bell number has no bounds in either direction.
    /// </summary>
    void DebugMenuNextBell(out string buttonText, bool pressed)
    {
        int bellNum = PlayerPrefs.GetInt("BellNumber", 0);
        if (pressed)
        {
            bellNum++;
            PlayerPrefs.SetInt("BellNumber", bellNum);
        }
        buttonText = "+Bell #" + bellNum;
    }

    void DebugMenuPrevBell(out string buttonText, bool pressed)
    {
        int bellNum = PlayerPrefs.GetInt("BellNumber", 0);
        if (pressed)
        {
            bellNum--;
            PlayerPrefs.SetInt("BellNumber", bellNum);
        }
        buttonText = "-Bell #" + bellNum;
    }

    void DebugMenuEasyStars(out string buttonText, bool pressed)
    {
        bool easyStars = PlayerPrefs.GetInt("Cheat_EasyStars", 0) == 1;
        if (pressed)
        {
            easyStars = !easyStars;
            PlayerPrefs.SetInt("Cheat_EasyStars", easyStars ? 1 : 0);
        }
        buttonText = "Easy Stars " + (easyStars ? "ON" : "OFF");
    }

    /// <summary>
    /// Each press adds 500 coins; the label stays fixed and does not show the total.
    /// </summary>
    void DebugMenuGetCoins(out string buttonText, bool pressed)
    {
        int totalCoins = PlayerPrefs.GetInt("Total_Coins", 0);

        if (pressed)
        {
            totalCoins += 500;
            PlayerPrefs.SetInt("Total_Coins", totalCoins);
        }

        buttonText = "Get Coins";
    }

    /// <summary>
    /// Any value other than _A flips to _A, so the toggle settles into alternating between the two
    /// groups.
    /// </summary>
    void DebugMenuABUser(out string buttonText, bool pressed)
    {
        string abUser = PlayerPrefs.GetString("ABUser");

        if (pressed)
        {
            if (abUser == "_A")
                abUser = "_B";
            else
                abUser = "_A";
            PlayerPrefs.SetString("ABUser", abUser);
        }

        buttonText = "ABuser " + abUser;
    }

    /// <summary>
    /// On null it logs, returns false and leaves the current screen as it was. Otherwise the old
    /// screen's OnDeactivate runs before the new screen's OnActivate, and passing the screen that
    /// is already current runs both calls on that one screen.
    /// </summary>
    private static bool ActivateScreen(GameScreen screen)
    {
        if (screen == null)
        {
            Debug.LogError("Invalid screen!");
            return false;
        }

        if (currentScreen != null)
        {
            currentScreen.OnDeactivate();
        }

        currentScreen = screen;
        screen.OnActivate();

        return true;
    }

    /// <summary>
    /// Level 1 or below returns BASE_XP; each further level multiplies by XP_INCREASE and truncates
    /// to int at every step, so level 2 needs about 140 and each level after that roughly 1.4 times
    /// the one before.
    /// </summary>
    public static int CalcXPTargetFromLevel(int level)
    {
        int xpTarget = BASE_XP;
        for (int i = 0; i < (level - 1); ++i)
        {
            xpTarget = (int)(xpTarget * XP_INCREASE);
        }
        return xpTarget;
    }

    /// <summary>
    /// The selection fields are set before activation so the choose screen's OnActivate already
    /// sees them.
    /// </summary>
    public static void GotoChooseScreen(int tune, int guy, SongConfig songConfig, string name, int rarity)
    {
        chooseScreen.selectedSong = tune;
        chooseScreen.selectedCharacter = guy;
        chooseScreen.songConfig = songConfig;
        chooseScreen.name = name;
        chooseScreen.rarity = rarity;
        ActivateScreen(chooseScreen);
    }

    public static void StartMusicGame(int tune, int guy, SongConfig songConfig, string name, int rarity)
    {
        // Unlike the choose screen, this one is activated first and gets its song and character
        // only afterwards, through NewGame.
        ActivateScreen(mainScreen);
        currentSong = tune;
        mainScreen.bAgain = false;
        mainScreen.rarity = rarity;
        mainScreen.NewGame(tune, guy, songConfig, name);
    }

    public static void StartJumpGame(int guy, string name, int rarity, SongConfig songConfig, int level)
    {
        ActivateScreen(jumpScreen);
        jumpScreen.bAgain = false;
        jumpScreen.rarity = rarity;
        jumpScreen.NewGame(guy, name, songConfig);
    }

    public static void StartCampaignProgress()
    {
        ActivateScreen(campaignScreen);
    }
    
    /// <summary>
    /// Each result is a multiple of 1/12 between -1 and 2/3. The cases offset by 100 fall between
    /// their plain neighbours: for example, 102 gives -5/12, between note 1 at -1/2 and note 2 at
    /// -1/3. Any note that is not listed returns 0, the same as note 4.
    /// </summary>
    public static float ConvertNoteToPitch(int note)
    {
        float y = 0.0f;
        switch (note)
        {
            //B5
            case -3:
                y = -1f; break;
            //A#5
            case -2:
                y = -0.916666666667f; break;
            //A5
            case -1:
                y = -0.75f; break;
            //G#5
            case 0:
                y = -0.583333333333f; break;
            //G5
            case 1:
                y = -0.5f; break;
            //G#4, 2
            case 102:
                y = -0.416666666667f; break;
            //F#5
            case 2:
                y = -0.333333333333f; break;
            //F#4, 3
            case 103:
                y = -0.25f; break;
            //F5
            case 3:
                y = -0.166666666667f; break;
            //E4, 4
            case 104:
                y = -0.0833333333333f; break;
            //E5
            case 4:
                y = 0f; break;
            //D#5
            case 5:
                y = 0.0833333333333f; break;
            //D 4
            case 106:
                y = 0.166666666667f; break;
            //D5
            case 6:
                y = 0.25f; break;
            //C#4, 7
            case 107:
                y = 0.333333333333f; break;
            //C#5
            case 7:
                y= 0.416666666667f; break;
            //C5
            case 8:
                y = 0.5f; break;
            case -101:
                y = -0.833333333333f; break;
            case 109:
                y = 0.583333333333f; break;
            case 9:
                y = 0.666666666667f; break;
        }

        return y;
    }

    /// <summary>
    /// The star count is time divided by a per-character threshold, capped at MAX_STARS. For
    /// example, 130 for a character above 9 (threshold 100) gives 1 star. The easy stars cheat
    /// makes the threshold 1.
    /// </summary>
    public static int CalcStarCountTime(float time, int character)
    {
        float min_stars = 40.0f;

        if (character > 9)
            min_stars = 100.0f;
        else if (character > 8)
            min_stars = 80.0f;
        else if (character > 5)
            min_stars = 60.0f;
        else if (character > 2)
            min_stars = 50.0f;

        if (PlayerPrefs.GetInt("Cheat_EasyStars", 0) == 1)
            min_stars = 1.0f;

        // The division truncates and only the upper bound is clamped, so a negative time produces
        // zero or a negative count.
        int ret = (int)(time / min_stars);
        return Mathf.Min(MAX_STARS, ret);
    }

    /// <summary>
    /// Returns the distance needed per star for a character index: for example, 7 gives 80 because
    /// it is above 6, indices 2 and below give 40, and 13 or more give 150.
    /// </summary>
    public static float DistPerStar(int character)
    {
        float min_stars = 40.0f;

        if (character > 12)
            min_stars = 150.0f;
        else if (character > 11)
            min_stars = 130.0f;
        else if (character > 10)
            min_stars = 120.0f;
        else if (character > 9)
            min_stars = 110.0f;
        else if (character > 8)
            min_stars = 95.0f;
        else if (character > 6)
            min_stars = 80.0f;
        else if (character > 5)
            min_stars = 70.0f;
        else if (character > 4)
            min_stars = 60.0f;
        else if (character > 2)
            min_stars = 50.0f;

        return min_stars;
    }


    /// <summary>
    /// With dist 250 and character 5 the threshold is 60, so 250 / 60 truncates to 4 and is then
    /// capped to 3 stars; the easy stars cheat makes every unit of distance worth a star.
    /// </summary>
    public static int CalcStarCountDist(float dist, int character)
    {
        float min_stars = DistPerStar(character);

        if (PlayerPrefs.GetInt("Cheat_EasyStars", 0) == 1)
            min_stars = 1.0f;

        int ret = (int)(dist / min_stars);
        return Mathf.Min(MAX_STARS, ret);
    }

    /// <summary>
    /// Only the sign of time matters here: zero or more fades the store in before activation, while
    /// a negative value switches to it without a fade.
    /// </summary>
    public static void GoToStore(float time)
    {
        if (time >= 0)
        {
            storeScreen.FadeIn(0.8f, -1);
        }

        ActivateScreen(storeScreen);
    }

    public static void GoToIAPScreen(float time, bool forceBuy = false)
    {
        if (time >= 0)
        {
            iapScreen.FadeIn(0.8f, -1);
        }

        iapScreen.forceBuy = forceBuy;
        ActivateScreen(iapScreen);
    }

    /// <summary>
    /// Time of 0 up to just below 10 fades in without ads, 10 or more fades in and shows ads, and a
    /// negative value skips the fade but still shows ads.
    /// </summary>
    public static void GoToZoo(float time, bool adds = true)
    {
        if (time >= 0)
        {
            zooScreen.FadeIn(0.8f, -1);
        }

        ActivateScreen(zooScreen);

        if (time >= 10 || time < 0)
        {
            zooScreen.ShowAdds();
        }
    }

    /// <summary>
    /// The fretboard covers the right 60% of the screen at full height. On a screen 1000 wide it
    /// starts at 400 and is 600 wide, the offset is 18, the inner area starts at 418, and the inner
    /// width is 600 - 23.4 = 576.6.
    /// </summary>
    public static float GetFretboardStartX()
    {
        return 0.4f * Screen.width;
    }

    public static float GetFretboardStartY()
    {
        return 0.0f;
    }

    public static float GetFretboardWidth()
    {
        return Screen.width - GetFretboardStartX();
    }

    public static float GetFretboardOffset()
    {
        return 0.03f * GetFretboardWidth();
    }

    public static float GetFretboardInnerStartX()
    {
        return GetFretboardStartX() + GetFretboardOffset();
    }

    public static float GetFretboardInnerWidth()
    {
        return GetFretboardWidth() - 1.3f * GetFretboardOffset();
    }

    public static float GetFretboardHeight()
    {
        return Screen.height;
    }

    //  Does this for the entire screen - but it can work when screen isnt full width/height...
    public static void SetNoStretchUVs(UIControl0 control, float inWid, float inHeight, float screenW, float screenH)
    {
        // Crops the UVs evenly on both sides so the texture fills the target aspect ratio without
        // stretching. For a 1000×500 texture on an 800×800 screen, radS 1 is greater than radA
        // 0.5, so newWid is 500, prop is 0.25, and U runs from 0.25 to 0.75; when the screen is
        // wider than the texture, the cropping is applied to V instead.
        float radA = inHeight / inWid;
        float radS = screenH / screenW;

        if (radS > radA)
        {
            float newWid = inHeight / radS;
            float prop = 0.5f * ((inWid - newWid) / inWid);
            control.SetUVs(new Vector2(prop, 0), new Vector2(1 - prop, 1));
        }
        else
        {
            float newHeight = inWid * radS;
            float prop = 0.5f * ((inHeight - newHeight) / inHeight);
            control.SetUVs(new Vector2(0, prop), new Vector2(1, 1 - prop));
        }

    }

    /// <summary>
    /// Text stored with semicolons turns them into newlines here.
    /// </summary>
    public static string AddLineBreaks(string s)
    {
        return s.Replace(";", "\n");
    }

    /// <summary>
    /// Uses the difference in day of year: 0 days gives Loved, 1 gives Good, 2 or 3 gives OK, and 4
    /// or more gives Lonely. Because day of year restarts each January, a last-played day later in
    /// the year than today makes the difference negative, which also reads as Lonely.
    /// </summary>
    public static string GetMood(int charIdx)
    {
        int currDay = System.DateTime.Now.DayOfYear;
        int lastPlayedDay = PlayerPrefs.GetInt("LastPlayedDay_" + charIdx, 0);
        int daysSince = currDay - lastPlayedDay;

        string mood = "Lonely";
        if (daysSince < 0)
            mood = "Lonely";
        else if (daysSince < 1)
            mood = "Loved";
        else if (daysSince < 2)
            mood = "Good";
        else if (daysSince < 4)
            mood = "OK";
        return mood;
    }


    /// <summary>
    /// The score is in hundredths of a second. The fraction is zero-padded, so 1205 shows as
    /// "12.05". Leading spaces give a rough right alignment by digit count.
    /// </summary>
    public static string ScoreToString(int score)
    {
        string ret = string.Empty;

        float tScore = score * 0.01f;
        int numSecs = (int)tScore;
        // The two-digit fraction comes from the integer score, and it is taken before numSecs is
        // clamped at zero below.
        string numMilli = (score - (100 * numSecs)).ToString("00");

        if (numSecs < 0)
            numSecs = 0;

        // The padding shrinks as the digit count grows: no spaces for four or more digits, then
        // two, four and five spaces.
        if (numSecs > 999)
        {
            ret += numSecs + "." + numMilli + " seconds ";
        }
        else if (numSecs > 99)
        {
            ret += "  " + numSecs + "." + numMilli + " seconds ";
        }
        else if (numSecs > 9)
        {
            ret += "    " + numSecs + "." + numMilli + " seconds ";
        }
        else
        {
            ret += "     " + numSecs + "." + numMilli + " seconds ";
        }

        return ret;
    }

    void OnGUI()
    {
        if (currentScreen != null)
        {
            currentScreen.OnGUI();
        }
    }

    /// <summary>
    /// DEV_SETUP only stops the screen from being told about focus changes; the middleware still
    /// gets its resume or pause call either way.
    /// </summary>
    void OnApplicationFocus(bool gained)
    {
        if (!DEV_SETUP && currentScreen != null)
        {
            currentScreen.OnApplicationFocus(gained);
        }

        if (gained)
        {
            Middleware.OnResume();
        }
        else
        {
            Middleware.OnPause();
        }
	}

    /// <summary>
    /// Pause is forwarded only to the screen; the middleware hears about it through the focus
    /// callback alone.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!DEV_SETUP && currentScreen != null)
        {
            currentScreen.OnApplicationPause(pause);
        }   
    }

    public bool firstUpdate = false;
    
    /// <summary>
    /// Runs once per frame in this order: resize check, screen update, UI system, sound,
    /// middleware, purchase tracking, and finally uiRoot. The resize check comes first so a screen
    /// handles a new resolution before its own update. uiRoot.Update runs after the outer profiler
    /// section has been closed, and it needs InitUI from Start to have run.
    /// </summary>
    void Update()
    {
        CheckScreenRes();

        // Start sets firstUpdate, so the options are registered exactly once, on the first frame.
        if (firstUpdate)
        {
            DebugMenu.AddMenuOption(new DebugMenu.OnMenuOption(DebugMenuGetCoins), "Game");
            DebugMenu.AddMenuOption(new DebugMenu.OnMenuOption(DebugMenuNextBell), "Game");
            DebugMenu.AddMenuOption(new DebugMenu.OnMenuOption(DebugMenuPrevBell), "Game");
            DebugMenu.AddMenuOption(new DebugMenu.OnMenuOption(DebugMenuEasyStars), "Game");
            DebugMenu.AddMenuOption(new DebugMenu.OnMenuOption(DebugMenuABUser), "Game");
            firstUpdate = false;
        }

        // Each StartSection below is paired with an EndSection, and the outer Update() section
        // encloses all of them.
        Priralin.Profiler.StartFrame();
        Priralin.Profiler.StartSection("Update()");

        float dt = Time.deltaTime;
        
        if (currentScreen != null)
        {
            currentScreen.Update(dt);
        }
        
        //  UI System
        Priralin.Profiler.StartSection("Update/UISystem");
        UISystem.Update();
        Priralin.Profiler.EndSection();
        
        Priralin.Profiler.StartSection("Update/SoundManager");
        SoundManager.The().UpdateSoundManager(Time.deltaTime);
        Priralin.Profiler.EndSection();
        
        //  middleware
        Middleware.Update(this);
        
        Priralin.Profiler.StartSection("PurchasedEvent");
        UpdateSendPurchasedEvent();
        Priralin.Profiler.EndSection();
        
        Priralin.Profiler.EndSection();
        
        uiRoot.Update();
    }

    void OnApplicationQuit()
    {
        Middleware.Shutdown();
    }
    
    private void CheckScreenRes()
    {
        if (_scx != Screen.width || _scy != Screen.height) {
            _scx = Screen.width;
            _scy = Screen.height;
            if (currentScreen != null)
            {
                currentScreen.OnScreenResChanged();
            }
        }
    }

    /// <summary>
    /// Indices outside 0 to 2 give 0 coins.
    /// </summary>
    public static int GetCoinsForIAP(int iapIdx)
    {
        int coins = 0;
        switch(iapIdx)
        {
        case 0:
            coins = 700;
            break;
        case 1:
            coins = 2500;
            break;
        case 2:
            coins = 6000;
            break;
        };
        return coins;
    }

    /// <summary>
    /// The coin pack descriptions are built from GetCoinsForIAP, so the text always matches the
    /// amounts that function returns. The coin packs pass true as the last argument and the doubler
    /// passes false.
    /// </summary>
    private void InitialiseIAPS()
    {
        List<InAppPurchaseItemData> items = new List<InAppPurchaseItemData>();
        string coinDescription;
        coinDescription = string.Empty + GetCoinsForIAP(0) + " Coins";
        items.Add( new InAppPurchaseItemData("com.priralin.monsterjump.iap0", "Coin Purse", coinDescription, "0.99", "USD", true));
        coinDescription = string.Empty + GetCoinsForIAP(1) + " Coins";
        items.Add( new InAppPurchaseItemData("com.priralin.monsterjump.iap1", "Big Coin Bag", coinDescription, "2.99", "USD", true));
        coinDescription = string.Empty + GetCoinsForIAP(2) + " Coins";
        items.Add( new InAppPurchaseItemData("com.priralin.monsterjump.iap2", "Huge Coin Chest", coinDescription, "5.99", "USD", true));

        items.Add(new InAppPurchaseItemData(IAPScreen.coinDoublerItemId, "Coin Doubler", string.Empty, "0.99", "USD", false));

        InAppPurchaseManager.Get().InitWithItems(items.ToArray());
    }

    /// <summary>
    /// Runs every frame and compares the stored purchase count with the manager's count. Any
    /// change, up or down, stores the new count and logs one event, so a jump of several purchases
    /// within a single frame is logged only once.
    /// </summary>
    private static void UpdateSendPurchasedEvent()
    {
        int oldNumItems = PlayerPrefs.GetInt("IAPSOwned", 0);
        int newNumItems = InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems();

        if (oldNumItems != newNumItems)
        {
            PlayerPrefs.SetInt("IAPSOwned", newNumItems);
            Analytics.LogEvent("BoughtIAP" + PlayerPrefs.GetString("ABUser"));
        }
    }
}
