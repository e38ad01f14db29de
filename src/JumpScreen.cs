/*
 * Runs one endless jump run and its per-frame world: NewGame resets state, builds the HUD and
 * backgrounds, and starts a fade-in, after which Update drives everything. Each frame the guy
 * moves, his x position minus the start x becomes both the camera offset and the distance score,
 * UpdateChances picks generation odds from that score, and CheckPlatformAdd fills fixed-size ring
 * buffers of platforms and collectables ahead of the view. Collected upgrades move into a per-type
 * slot array that the Extra/Check/GetXPMult queries read. Falling below the screen calls Dead,
 * which may be cancelled by a life upgrade or otherwise saves records and shows a retry popup.
 * OnFadedOut tears everything down and either restarts or leaves.
 */
using UnityEngine;

using System;


public class JumpScreen : CompetitionScreen
{
    /// <summary>
    /// The player; its x position is the world coordinate that scrolling, scoring and generation
    /// are all measured from.
    /// </summary>
    public JumpGuy theGuy = new JumpGuy();

    /// <summary>
    /// Two background tiles that UpdateBackgrounds places side by side and slides left to give a
    /// looping scroll.
    /// </summary>
    public UIControl0[] backgrounds = new UIControl0[2];
    public UIControl0 starline = new UIControl0();
    /// <summary>
    /// World x of the next star marker line; -10000 means none is pending, which makes
    /// UpdateBackgrounds ask FindNextStarPos again.
    /// </summary>
    public float nextStarPos = -10000f;

    public const int NUM_PLATFORMS = 40;
    /// <summary>
    /// Ring index into platforms: once all 40 slots are filled, the oldest platform is reused.
    /// </summary>
    public int nextPlatform;

    public Platform[] platforms = new Platform[NUM_PLATFORMS];

    /// <summary>
    /// Upgrade slot indices into currentUpgrades; each equals its collectable type minus 10, e.g.
    /// COLLECTABLE_TYPE_MAGNET 13 maps to slot 3.
    /// </summary>
    public const int UPGRADE_TYPE_SPECIAL		= 0;
    public const int UPGRADE_TYPE_HEART         = 1;
    public const int UPGRADE_TYPE_TRIPPLE       = 2;
    public const int UPGRADE_TYPE_MAGNET        = 3;
    public const int UPGRADE_TYPE_MULT          = 4;
    public const int UPGRADE_TYPE_SPRING        = 5;

    public const int NUM_COLLECTABLES = 15;

    /// <summary>
    /// Types up to COLLECTABLE_TYPE_XP_MAX award XP on pickup; types 10 to 15 are upgrades.
    /// </summary>
    public const int COLLECTABLE_TYPE_COIN      = 1;
    public const int COLLECTABLE_TYPE_BONE      = 2;
    public const int COLLECTABLE_TYPE_FISH      = 3;
    public const int COLLECTABLE_TYPE_XP_MAX    = 9;

    public const int COLLECTABLE_TYPE_SPECIAL   = 10;
    public const int COLLECTABLE_TYPE_HEART     = 11;
    public const int COLLECTABLE_TYPE_TRIPPLE   = 12;
    public const int COLLECTABLE_TYPE_MAGNET    = 13;
    public const int COLLECTABLE_TYPE_MULT      = 14;
    public const int COLLECTABLE_TYPE_SPRING    = 15;

    public const int NUM_UPGRADES = 6;

    public Collectable[] collectables = new Collectable[NUM_COLLECTABLES];
    /// <summary>
    /// One slot per upgrade type holding the active upgrade; CheckHitCollectables moves a picked-up
    /// upgrade here from collectables.
    /// </summary>
    public Collectable[] currentUpgrades = new Collectable[NUM_UPGRADES];

    public int NUM_JUMP_GRAPHICS    = 5;
    /// <summary>
    /// Chance per platform level for each generated column, index 0 being the lowest level;
    /// rewritten by UpdateChances every frame.
    /// </summary>
    public float[] platformChance   = new float[3];
    public float collectChance      = 0.3f;
    public float upgradeChance      = 0.05f;

    /// <summary>
    /// Generation runs this far ahead of PosOffset in world units, one column of PLATFORM_WIDTH at
    /// a time.
    /// </summary>
    public const float PLATFORM_ADD_AHEAD  = 1.1f;
    public const float PLATFORM_WIDTH      = 0.13f;
    public const float COLLECT_WIDTH       = 0.07f;

    /// <summary>
    /// Converts world x offset into the distance score, so 1 world unit is 4 distance.
    /// </summary>
    public const float SCORE_MULT = 4f;
    public const int PLATFORM_LEVELS = 3;
    /// <summary>
    /// Vertical spacing between levels: platforms sit at y 0.1, 0.35 and 0.6.
    /// </summary>
    public const float levelHeight = 0.25f;

    /// <summary>
    /// World x at which the next platform column will be generated.
    /// </summary>
    public float platformsAddedTo = 0f;

    private UIControl_Text textControl;
    private UIControl_Text xpControl;
    private UIControl_Text upgradeText;

    /// <summary>
    /// Seconds left before the upgrade text is removed.
    /// </summary>
    public float upGradeTextTimer = -1;

    private string soundName;

    public JumpScreen() : base()
    {
        // Controls stay null until AddStartControls creates them; it only creates the ones still
        // null.
        backgrounds[0] = null;
        backgrounds[1] = null;
        starline = null;

        // Only the lowest level gets platforms until UpdateChances runs.
        platformChance[0] = 1f;
        platformChance[1] = 0f;
        platformChance[2] = 0f;

        bJump = true;
    }

    public float PosOffset()
    {
        // Returns 0 without a guy; otherwise subtracts the start x of 0.2 set in NewGame, so the
        // offset and score begin at 0.
        float posOffset = 0f;

        if (theGuy != null)
        {
            posOffset = theGuy.position.x - 0.2f;
        }
        return posOffset;
    }

    public void AddStartControls()
    {
        // Font size grows linearly with screen width: 26 at 480 pixels wide, 56 at 1024 pixels,
        // since (1024 - 480) / 544 = 1.
        int fontSize = (int)(26 + ((Screen.width - 480f)/544f) * 30);

        // The starline check sits inside the loop but only creates the line on the first pass, as
        // it is no longer null after that.
        for (int i = 0; i < 2; ++i)
        {
            if (backgrounds[i] == null)
            {
                // The texture name depends on game.jumpGraphics, which NewGame sets before calling
                // this, so both tiles use the same background.
                backgrounds[i] = UIControlFactory.Instance().CreateControl("Jump_Background" + game.jumpGraphics);
                UISystem.AddControl(backgrounds[i]);
            }

            if (starline == null)
            {
                starline = UIControlFactory.Instance().CreateControl("Star_Line");
                UISystem.AddControl(starline);
            }
        }

        if (textControl == null)
        {
            textControl = UIControlFactory.Instance().CreateControl("Time_Display") as UIControl_Text;
            textControl.SetFontSize(fontSize);
            UISystem.AddControl(textControl);
        }

        if (xpControl == null)
        {
            xpControl = UIControlFactory.Instance().CreateControl("XP_Display") as UIControl_Text;
            xpControl.SetFontSize(fontSize);
            UISystem.AddControl(xpControl);
        }

        // Placement is reapplied on every call, even for controls that already existed: distance
        // in the top-right 30% of the width, XP just below it.
        if (textControl != null)
        {
            textControl.SetDimensions(new Rect(Screen.width - (Screen.width * 0.3f), 0f, Screen.width * 0.3f, Screen.width * 0.1f));
        }

        if (xpControl != null)
        {
            xpControl.SetDimensions(new Rect(Screen.width - (Screen.width * 0.3f), Screen.width * 0.1f, Screen.width * 0.3f, Screen.height * 0.1f));
        }

        // Places the background tiles and star line immediately so they are right before the first
        // Update.
        UpdateBackgrounds();
    }

    public void UpdateText()
    {
        if (textControl == null)
        {
            return;
        }

        string totalText = string.Empty;

        // Truncates the score and pads short numbers with trailing spaces, e.g. 7 gives "
        // Distance: 7" plus two spaces, keeping the text width steadier.
        int distance = (int)goScore;
        totalText += " Distance: " + distance;

        if (distance < 100)
        {
            totalText += " ";
        }

        if (distance < 10)
        {
            totalText += " ";
        }

        textControl.SetText(totalText);

        string xpText = string.Empty;
        xpText += "      XP: " + xp;

        // xpControl is set without a null check; AddStartControls creates it together with
        // textControl and Cleanup removes both.
        xpControl.SetText(xpText);
    }

    /// <summary>
    /// Removes each HUD and background control from the UI system and nulls its reference so
    /// AddStartControls rebuilds them next game; platforms, collectables and upgrades are handled
    /// by ClearPlatforms and ClearUpgrades instead.
    /// </summary>
    public override void Cleanup()
    {
        for (int i = 0; i < 2; ++i)
        {
            if (backgrounds[i] != null)
            {
                UISystem.RemoveControl(backgrounds[i]);
                backgrounds[i] = null;
            }
        }

        if (starline != null)
        {
            UISystem.RemoveControl(starline);
            starline = null;
        }

        if (textControl != null)
        {
            UISystem.RemoveControl(textControl);
            textControl = null;
        }

        if (xpControl != null)
        {
            UISystem.RemoveControl(xpControl);
            xpControl = null;
        }

        if (upgradeText != null)
        {
            UISystem.RemoveControl(upgradeText);
            upgradeText = null;
        }
    }

    public float FindNextStarPos()
    {
        // Star distances come in score units, so dividing by SCORE_MULT converts them to world
        // units; the first of the first three multiples still ahead of the offset is returned,
        // e.g. 40 per star gives 10, and offset 12 returns 20.
        float posOffset = PosOffset();

        //check next star pos
        float starDist = game.DistPerStar(charIdx) / SCORE_MULT;

        for (int j = 1; j < 4; ++j)
        {
            float checkPos = j * starDist;

            if (posOffset < checkPos)
            {
                return checkPos;
            }
        }

        // Past the third star the sentinel is returned, and UpdateBackgrounds keeps asking again
        // each frame.
        return -10000f;
    }

    public void UpdateBackgrounds()
    {
        if (backgrounds[0] == null)
        {
            return;
        }

        Rect dim = backgrounds[0].GetDimensions();
        float bgheight = dim.height;
        float bgwidth = backgrounds[0].GetDimensions().width;
        // Scales the background to fill the screen height while keeping its aspect ratio.
        float ratio = Screen.height / bgheight;
        bgheight *= ratio;
        bgwidth *= ratio;

        float posOffset = PosOffset();

        // Turns the world offset into a parallax fraction: scaled by half the aspect ratio, then
        // by mult, so background 3 scrolls at a third of the speed of the others; backgrounds 4
        // and 5 keep the default 0.3.
        posOffset *= 0.5f * (Screen.width / (float)Screen.height);
        float mult = 0.3f;

        switch (game.jumpGraphics)
        {
        case 0:
            mult = 0.3f;
            break;
        case 1:
            mult = 0.3f;
            break;
        case 2:
            mult = 0.3f;
            break;
        case 3:
            mult = 0.1f;
            break;
        }

        posOffset *= mult;

        // Wraps the fraction to at most 1, e.g. 2.3 becomes 0.3, so the pair of tiles repeats.
        while (posOffset > 1f)
        {
            posOffset -= 1;
        }

        // Tile 0 is centred in a span of twice the screen height and shifted left by the fraction
        // of that span; tile 1 sits one span to its right. For example, at 0.25, tile 1 starts
        // 0.75 of a span to the right, filling the gap as tile 0 leaves.
        float width = Screen.height * 2f;

        backgrounds[0].SetDimensions(new Rect((width - bgwidth) / 2f - (width * posOffset), 0f, bgwidth, bgheight));
        backgrounds[1].SetDimensions(new Rect((width - bgwidth) / 2f - (width * (posOffset - 1)), 0f, bgwidth, bgheight));

        float starLinePos = nextStarPos;
        float lineHeight = starline.GetDimensions().height;
        float lineWidth = starline.GetDimensions().width;
        float star_ratio = lineWidth / lineHeight;
        // The star line is placed in screen space: (world x minus offset) times the screen width,
        // at full screen height with its own aspect ratio.
        starLinePos -= PosOffset();

        starline.SetDimensions(new Rect(starLinePos * Screen.width, 0f, Screen.height * star_ratio, Screen.height));

        // Once the line is more than one screen width off to the left, the next star position is
        // fetched; the -10000 start value triggers this on the first call.
        if (starLinePos < -1f)
        {
            nextStarPos = FindNextStarPos();
        }
    }

    public void ClearUpgrades()
    {
        for (int i = 0; i < NUM_UPGRADES; ++i)
        {
            if (currentUpgrades[i] != null)
            {
                currentUpgrades[i].RemoveControl();
                currentUpgrades[i] = null;
            }
        }
    }

    /// <summary>
    /// Also clears collectables and rewinds the platform cursor and generation point to 0, so a new
    /// run regenerates from the start; nextCollect keeps its value.
    /// </summary>
    public void ClearPlatforms()
    {
        for (int i = 0; i < NUM_PLATFORMS; ++i)
        {
            if (platforms[i] != null)
            {
                platforms[i].RemoveControl();
                platforms[i] = null;
            }
        }

        for (int i = 0; i < NUM_COLLECTABLES; ++i)
        {
            if (collectables[i] != null)
            {
                collectables[i].RemoveControl();
                collectables[i] = null;
            }
        }

        nextPlatform = 0;
        platformsAddedTo = 0f;
    }

    public void AddPlatform(Vector2 pos)
    {
        // A slot that is already in use has its old control removed and its Platform object
        // reused; an empty slot gets a new one.
        if (platforms[nextPlatform] != null)
        {
            platforms[nextPlatform].RemoveControl();
        }
        else
        {
            platforms[nextPlatform] = new Platform();
        }

        platforms[nextPlatform].position = pos;
        platforms[nextPlatform].width = PLATFORM_WIDTH;
        platforms[nextPlatform].depthPerc = 0.3f;

        nextPlatform++;

        if (nextPlatform >= NUM_PLATFORMS)
        {
            nextPlatform = 0;
        }
    }

    public int nextCollect = 0;

    /// <summary>
    /// Works like AddPlatform on a ring of 15: a reused Collectable gets its new type before Reset,
    /// and a new one receives the type in its constructor.
    /// </summary>
    public void AddCollectable(Vector2 pos, int idx)
    {
        if (collectables[nextCollect] != null)
        {
            collectables[nextCollect].RemoveControl();
            collectables[nextCollect].typeIdx = idx;
        }
        else
        {
            collectables[nextCollect] = new Collectable(idx, this);
        }

        collectables[nextCollect].Reset();
        collectables[nextCollect].position = pos;
        collectables[nextCollect].width = COLLECT_WIDTH;
        collectables[nextCollect].depthPerc = 1f;

        nextCollect++;

        if (nextCollect >= NUM_COLLECTABLES)
        {
            nextCollect = 0;
        }
    }

    /// <summary>
    /// Hole state for the lowest level: holeDist counts down the columns of a gap-and-run sequence
    /// that holeSkip starts and holeSize shapes; see CheckPlatformAdd.
    /// </summary>
    public int holeDist;
    public int holeSkip;
    public int holeSize;

    /// <summary>
    /// Sound pitch index for successive coin pickups, cycling 0 to 7.
    /// </summary>
    public int pitchCollect = 0;

	public int GetBaseCollectable()
	{
		// Only coins are generated as ordinary collectables.
		return COLLECTABLE_TYPE_COIN;
	}

    /// <summary>
    /// Upgrades alternate between the character's special and a random regular upgrade; the first
    /// one is the special.
    /// </summary>
    public bool special = true;

    public void CheckPlatformAdd()
    {
        // Generates whole columns until generation is PLATFORM_ADD_AHEAD beyond the current
        // offset; each column tries all three levels and then one collectable.
        float posOffset = PosOffset();

        while (platformsAddedTo < posOffset + PLATFORM_ADD_AHEAD)
        {
            for (int j = 0; j < PLATFORM_LEVELS; ++j)
            {
                // A failed roll on the lowest level with no sequence running leaves this column
                // empty and sets holeDist to holeSkip. The next holeSize columns stay empty, then
                // ground is forced until holeDist reaches 0. For example, with holeSkip 10 and
                // holeSize 2, holeDist 9 and 8 give no platform, and 7 down to 0 place one. With
                // holeSkip 0, only the failing column is missing.
                if (UnityEngine.Random.value < platformChance[j] || ((j == 0) && (holeDist > 0)))
                {
                    if (j == 0 && holeDist > 0)
                    {
                        holeDist--;

                        if (holeDist < (holeSkip - holeSize))
                        {
                            AddPlatform(new Vector2(platformsAddedTo, 0.1f + j * levelHeight));
                        }
                    }
                    else
                    {
                        AddPlatform(new Vector2(platformsAddedTo, 0.1f + j * levelHeight));
                    }
                }
                else
                {
                    if (j == 0)
                    {
                        holeDist = holeSkip;
                    }
                }
            }
            
            if (UnityEngine.Random.value < collectChance)
            {
                int level = UnityEngine.Random.Range(0, PLATFORM_LEVELS);
                int colIdx = GetBaseCollectable();

                if (UnityEngine.Random.value < upgradeChance)
                {
                    if (special == true)
                    {
                        colIdx = COLLECTABLE_TYPE_SPECIAL;
                    }
                    else
                    {
                        // Random.Range with ints excludes the upper bound, so this picks types 11
                        // to 15.
                        colIdx = COLLECTABLE_TYPE_SPECIAL + UnityEngine.Random.Range(1, 6);
                    }

                    special = !special;
                }

                // The item sits just right of the column start and 0.105 above the chosen level's
                // platform height.
                AddCollectable(new Vector2(platformsAddedTo + 0.03f, 0.1f + level * levelHeight + 0.105f), colIdx);
            }

            platformsAddedTo += PLATFORM_WIDTH;
        }
    }

    /// <summary>
    /// Sets generation odds and the guy's aim speed for the current score tier each frame. holeSkip
    /// and holeSize are reset to 0 first, so tiers from 165 upward have no forced gaps or runs. For
    /// example, score 100 gives level chances 0.8, 0.2 and 0.1 with holeSkip 5 and holeSize 3.
    /// </summary>
    public void UpdateChances()
    {
        float score = SCORE_MULT * PosOffset();

        holeSkip = 0;
        holeSize = 0;

        collectChance = 0.5f;
        upgradeChance = 0.05f;

        //setup chances here
        if (score < 4f)
        {
            platformChance[0] = 1f;
            platformChance[1] = 0;
            platformChance[2] = 0;

            theGuy.aimSpeed = 0.4f;

            holeSkip = 10;

            upgradeChance = 0f;
        }
        else if (score < 30f)
        {
            platformChance[0] = 0.7f;
            platformChance[1] = 0;
            platformChance[2] = 0;

            theGuy.aimSpeed = 0.5f;

            holeSkip = 10;
            holeSize = 2;
        }
        else if (score < 75f)
        {
            platformChance[0] = 0.7f;
            platformChance[1] = 0.1f;
            platformChance[2] = 0;

            theGuy.aimSpeed = 0.5f;

            holeSkip = 8;
            holeSize = 3;
        }
        else if (score < 120f)
        {
            platformChance[0] = 0.8f;
            platformChance[1] = 0.2f;
            platformChance[2] = 0.1f;

            theGuy.aimSpeed = 0.5f;

            holeSkip = 5;
            holeSize = 3;
        }
        else if (score < 165f)
        {
            platformChance[0] = 0.7f;
            platformChance[1] = 0.2f;
            platformChance[2] = 0.4f;

            theGuy.aimSpeed = 0.5f;

            holeSkip = 3;
            holeSize = 2;

            collectChance = 0.4f;
        }
        else if (score < 225f)
        {
            platformChance[0] = 0.4f;
            platformChance[1] = 0.5f;
            platformChance[2] = 0.6f;

            theGuy.aimSpeed = 0.6f;

            collectChance = 0.6f;
        }
        else if (score < 270f)
        {
            platformChance[0] = 0.4f;
            platformChance[1] = 0.4f;
            platformChance[2] = 0.5f;

            theGuy.aimSpeed = 0.7f;

            collectChance = 0.6f;
            upgradeChance = 0.04f;
        }
        else if (score < 340f)
        {
            platformChance[0] = 0.3f;
            platformChance[1] = 0.4f;
            platformChance[2] = 0.4f;

            theGuy.aimSpeed = 0.5f;

            collectChance = 0.7f;
            upgradeChance = 0.04f;
        }
        else if (score < 400f)
        {
            platformChance[0] = 0.6f;
            platformChance[1] = 0.3f;
            platformChance[2] = 0;

            theGuy.aimSpeed = 0.8f;

            collectChance = 0.8f;
            upgradeChance = 0.03f;
        }
        else if (score < 500f)
        {
            platformChance[0] = 0.5f;
            platformChance[1] = 0.3f;
            platformChance[2] = 0.2f;

            // From 400 the aim speed grows with distance: 0.8 at 400, 1.0 at 500, with no cap in
            // the final tier.
            theGuy.aimSpeed = 0.002f * score;

            collectChance = 0.9f;
            upgradeChance = 0.15f;
        }
        else
        {
            platformChance[0] = 0.45f;
            platformChance[1] = 0.2f;
            platformChance[2] = 0.1f;

            theGuy.aimSpeed = 0.002f * score;

            collectChance = 0.95f;
            upgradeChance = 0.02f;
        }
    }

    /// <summary>
    /// Maps character index to background number 1 to 5, defaulting to 1 for indices not listed.
    /// </summary>
    public int GetBackgroundForChar(int idx)
    {
        int bg = 1;

        if (idx == 2 || idx == 8 || idx == 12)
        {
            bg = 2;
        }
        else if (idx == 0 || idx == 7)
        {
            bg = 3;
        }
        else if (idx == 5 || idx == 9 || idx == 10)
        {
            bg = 4;
        }
        else if (idx == 3 || idx == 4 || idx == 11)
        {
            bg = 5;
        }

        return bg;
    }

    /// <summary>
    /// Maps character index to platform style 1 to 5, defaulting to 1.
    /// </summary>
    public int GetPlatformForChar(int idx)
    {
        int plat = 1;

        if (idx == 2 || idx == 10 || idx == 13)
        {
            plat = 2;
        }
        else if (idx == 0)
        {
            plat = 3;
        }
        else if (idx == 5 || idx == 12)
        {
            plat = 4;
        }
        else if (idx == 4 || idx == 6 || idx == 9 || idx == 11)
        {
            plat = 5;
        }
        
        return plat;
    }

    public void NewGame(int guy, string name, SongConfig songConfig)
    {
        //make all the jump stuff here
        
        xp = 0;

        ++game.jumpGraphics;

        sellShown = false;

        charIdx = guy;

        // Must be set before AddStartControls, which builds the background texture name from it.
        game.jumpGraphics = GetBackgroundForChar(charIdx);
        game.jumpPlatform = GetPlatformForChar(charIdx);

        game.PlayNextBackground(game.JUMP_MUSIC_VOLUME);

        thisConfig = songConfig;
        charName = name;

        // Clears hole state; the star sentinel makes the first UpdateBackgrounds look up the first
        // star.
        holeDist = 0;
        holeSkip = 0;
        nextStarPos = -10000f;

        ClearPlatforms();
        ClearUpgrades();

        theGuy.Reset();

        // Starting at x 0.2 makes PosOffset and the score start at 0.
        theGuy.position = new Vector2(0.2f, 0.4f);
        theGuy.CurrentPerson = guy;

        theGuy.RemoveControl();
        theGuy.AddControl();

        Color colour = Color.white;
        theGuy.UpdateControl(colour);
        theGuy.Going = true;

        theGuy.soundName = songConfig.hitSound;
        theGuy.LoadSounds();

        AddStartControls();
        // Runs once here so the score-0 tier is in place before the first generation pass.
        UpdateChances();

        // The first CheckPlatformAdd in Update fills the screen while it fades in.
        FadeIn(1.1f, -1);

        // The intro voice only plays while the best distance of any run is under 40.
        if (PlayerPrefs.GetFloat("BestAnyDist", 0f) < 40f)
        {
            SoundManager.The().PlayVoice(SoundManager.PART_JUMP_INTRO);
            SoundManager.The().ChangeVolume(0.1f, 0.5f);
        }
    }

    public int ExtraJumps()
    {
        // A triple-jump upgrade or any spring effect adds one jump, counted once even if both
        // apply; a jump or awesome special adds two more, e.g. character 2 with its special and a
        // triple jump gets 3.
        int jumps = 0;

        if ((currentUpgrades[UPGRADE_TYPE_TRIPPLE] != null) || CheckSpring() == true)
        {
            ++jumps;
        }

        if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null)
        {
            if (IsSpecialJump() == true || IsSpecialAwesome() == true)
            {
                jumps += 2;
            }
        }

        return jumps;
    }

    public bool CheckSpring()
    {
        // True with a spring upgrade, or with an active special for a bounce character.
        bool canBounce = false;

        if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null && IsSpecialBounce() == true)
        {
            canBounce = true;
        }
        else if (currentUpgrades[UPGRADE_TYPE_SPRING] != null)
        {
            canBounce = true;
        }

        return canBounce;
    }

    public float CheckMagnetRange()
    {
        // A magnet or awesome special gives range 1 and takes precedence over the regular magnet's
        // 0.5; ranges do not add. CheckHitCollectables compares this to aspect-adjusted distances.
        float range = 0f;

        if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null && (IsSpecialMagnet() == true || IsSpecialAwesome() == true))
        {
            range++;
        }
        else if (currentUpgrades[UPGRADE_TYPE_MAGNET] != null)
        {
            range += 0.5f;
        }

        return range;
    }

    public int GetXPMult()
    {
        // The multipliers stack by product: a special that counts plus a multiplier upgrade give 3
        // × 2 = 6 XP per coin.
        int mult = 1;

        if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null)
        {
            if (IsSpecialXP() == true || IsSpecialAwesome() == true)
            {
                mult *= 3;
            }
        }

        if (currentUpgrades[UPGRADE_TYPE_MULT] != null)
        {
            mult *= 2;
        }

        return mult;
    }

    public bool CheckLifeSave()
    {
        // The heart is checked first and is used up; a lives or awesome special saves the guy on
        // every fall while it lasts. Either way, the guy is put just above y 0 and jumps again.
        if (currentUpgrades[UPGRADE_TYPE_HEART] != null)
        {
            theGuy.position.y = 0.000001f;
            theGuy.StartJump();
            currentUpgrades[UPGRADE_TYPE_HEART].RemoveControl();
            currentUpgrades[UPGRADE_TYPE_HEART] = null;

            return true;
        }
        else if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null)
        {
            if (IsSpecialLives() == true || IsSpecialAwesome() == true)
            {
                theGuy.position.y = 0.000001f;
                theGuy.StartJump();

                return true;
            }
        }

        return false;
    }

    public void Dead()
    {
        int person = theGuy.CurrentPerson;

        // A saved fall returns before any records are written, and the run continues.
        if (CheckLifeSave())
        {
            return;
        }

        bLastHighscore = false;
        
        // Per-character and all-character best distances are kept separately in PlayerPrefs.
        float bestScore = PlayerPrefs.GetFloat("BestCharDist_" + person, 0f);
        
        if (goScore > bestScore)
        {
            bLastHighscore = true;
            PlayerPrefs.SetFloat("BestCharDist_" + theGuy.CurrentPerson, goScore);
        }

        if (goScore > PlayerPrefs.GetFloat("BestAnyDist", 0f))
        {
            PlayerPrefs.SetFloat("BestAnyDist", goScore);
        }

        int day = DateTime.Now.DayOfYear;
        PlayerPrefs.SetInt("LastPlayedDay_" + person, day);

        int currentLevel = PlayerPrefs.GetInt("CharacterLevel_" + person, 1);
        int currentPlayerXP = PlayerPrefs.GetInt("CharacterXP_" + person, 0);
        int finalPlayerXP = currentPlayerXP + xp;

        // Reaching the target caps the shown progress at the target, stores XP 0 and raises the
        // level, so surplus XP is dropped; e.g. target 100, 90 stored and 25 collected shows
        // 100/100 and levels up.
        int xpTarget = game.CalcXPTargetFromLevel(currentLevel);

        if (finalPlayerXP >= xpTarget)
        {
            finalPlayerXP = xpTarget;

            PlayerPrefs.SetInt("CharacterXP_" + person, 0);
            int newLevel = currentLevel + 1;
            PlayerPrefs.SetInt("CharacterLevel_" + person, newLevel);
        }
        else
        {
            PlayerPrefs.SetInt("CharacterXP_" + person, finalPlayerXP);
        }

        string scoreText = "Distance : " + ((int)goScore);
        string specificText = "   " + charName + " Did Well!";

        if (bLastHighscore)
        {
            specificText = "Best Distance For " + charName + "!!";
        }

        specificText += "\n Experience Collected: " + xp;
        specificText += "\n Level Progress: " + finalPlayerXP + "/" + xpTarget;

        // A non-null popup switches Update into popup mode, which freezes the world.
        retryPopup = new RetryPopup(specificText, scoreText, goScore, false, true, charIdx);

        this.theGuy.Going = false;
    }

    public override bool CheckCoinPopups()
    {
        int person = theGuy.CurrentPerson;

        if (CheckBaseCoinPopups() == true)
        {
            return true;
        }

        // Pays once for each star newly reached by this character: star i, counted from 0, pays (i
        // + 1) × 10, e.g. 1 already paid and 3 reached gives 20 + 30 = 50 coins.
        int starCount = game.CalcStarCountDist(goScore, person);

        int payed = PlayerPrefs.GetInt("DiamondsPayed_" + person, 0);

        if (starCount > payed)
        {
            //popup coin win
            int totalCoins = 0;

            for (int i = payed; i < starCount; ++i)
            {
                totalCoins += (i + 1) * 10;
            }

            string popupText = "Got " + starCount + " Stars";
            popupText += "\n With " + charName;

            AddCoinPopup(popupText, totalCoins);

            // Records the count so the same stars are not paid again.
            PlayerPrefs.SetInt("DiamondsPayed_" + person, starCount);

            return true;
        }

        // Checked only when no star payout happened this call.
        if(CheckSellDoubler() == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each IsSpecial check claims its own set of character indices; together they cover 0 to 13
    /// with no overlap, so each character has exactly one special.
    /// </summary>
    public bool IsSpecialXP()
    {
        if (theGuy.CurrentPerson == 0 || theGuy.CurrentPerson == 6 || theGuy.CurrentPerson == 9)
        {
            return true;
        }

        return false;
    }

    public bool IsSpecialJump()
    {
        if (theGuy.CurrentPerson == 2 || theGuy.CurrentPerson == 7)
        {
            return true;
        }

        return false;
    }

    public bool IsSpecialLives()
    {
        if (theGuy.CurrentPerson == 1 || theGuy.CurrentPerson == 5 || theGuy.CurrentPerson == 8)
        {
            return true;
        }

        return false;
    }

    public bool IsSpecialBounce()
    {
        if (theGuy.CurrentPerson == 3 || theGuy.CurrentPerson == 10)
        {
            return true;
        }

        return false;
    }

    public bool IsSpecialMagnet()
    {
        if (theGuy.CurrentPerson == 4 || theGuy.CurrentPerson == 11)
        {
            return true;
        }

        return false;
    }

    public bool IsSpecialAwesome()
    {
        if (theGuy.CurrentPerson == 12 || theGuy.CurrentPerson == 13)
        {
            return true;
        }

        return false;
    }

    public string GetCollectableString(int type)
    {
        // Any type not listed, such as a coin, shows the generic "Powerup!".
        string text = "Powerup!";

        if (type == COLLECTABLE_TYPE_SPECIAL)
        {
            text = charName + " Special:\n";

            if (this.IsSpecialLives() == true)
            {
                if (charIdx == 1)
                {
                    text += " Love Life";
                }
                else if (charIdx == 5)
                {
                    text += " 9 Lives";
                }
                else
                {
                    text += " Staying Alive!";
                }
            }
            else if (this.IsSpecialXP() == true)
            {
                text += "x3 XP Multiplier!";
            }
            else if (this.IsSpecialMagnet() == true)
            {
                text += "Super Magnet!";
            }
            else if (this.IsSpecialJump() == true)
            {
                text += "Double Triple Jump!";
            }
            else if (this.IsSpecialBounce() == true)
            {
                text += "Bouncy!";
            }
            else if (this.IsSpecialAwesome() == true)
            {
                if (charIdx == 13)
                {
                    text += "Hammer Time!";
                }
                else
                {
                    text += "Awesome-O!";
                }
            }
        }
        else if (type == COLLECTABLE_TYPE_HEART)
        {
            text = "Life Saver!";
        }
        else if (type == COLLECTABLE_TYPE_TRIPPLE)
        {
            text = "Triple Jump!";
        }
        else if (type == COLLECTABLE_TYPE_MAGNET)
        {
            text = "Magnet!";
        }
        else if (type == COLLECTABLE_TYPE_MULT)
        {
            text = "XP Multiplier!";
        }
        else if (type == COLLECTABLE_TYPE_SPRING)
        {
            text = "Spring!";
        }

        return text;
    }

    public float GetCollectableTime(int type)
    {
        // Heart and any unlisted type keep -10000.
        float time = -10000f;

        if (type == COLLECTABLE_TYPE_SPECIAL)
        {
            if (this.IsSpecialLives() == true)
            {
                time = 9f;
            }
            else if (this.IsSpecialXP() == true)
            {
                time = 20f;
            }
            else if (this.IsSpecialMagnet() == true)
            {
                time = 60f;
            }
            else if (this.IsSpecialJump() == true)
            {
                time = 25f;
            }
            else if (this.IsSpecialBounce() == true)
            {
                time = 25f;
            }
            else if (this.IsSpecialAwesome() == true)
            {
                time = 20f;
            }
        }
        else if (type == COLLECTABLE_TYPE_TRIPPLE)
        {
            time = 30f;
        }
        else if (type == COLLECTABLE_TYPE_MAGNET)
        {
            time = 30f;
        }
        else if (type == COLLECTABLE_TYPE_MULT)
        {
            time = 30f;
        }
        else if (type == COLLECTABLE_TYPE_SPRING)
        {
            time = 25f;
        }

        return time;
    }

    public void UpdateUpgradeText(float dt)
    {
        if (upgradeText != null)
        {
            // Counts down the display time; the control is removed once the timer goes below zero.
            upGradeTextTimer -= dt;

            if (upGradeTextTimer < 0f)
            {
                UISystem.RemoveControl(upgradeText);
                upgradeText = null;
            }
        }
    }

    public void AddCollectableText(int typeIdx)
    {
        // Reuses an existing text control, replacing its text and restarting the 2-second timer,
        // so a quick second pickup replaces the first message.
        int fontSize = (int)(26 + ((Screen.width - 480f)/544f) * 30);

        if (upgradeText == null)
        {
            upgradeText = UIControlFactory.Instance().CreateControl("Upgrade_Display") as UIControl_Text;
            upgradeText.SetFontSize(fontSize);
            UISystem.AddControl(upgradeText);
        }

        upgradeText.SetDimensions(new Rect(0f, Screen.height * 0.05f, Screen.width * 0.3f, Screen.height * 0.1f));
        
        string fullCollectText = GetCollectableString(typeIdx);
                    
        upgradeText.SetText(fullCollectText);

        upGradeTextTimer = 2f;
    }

    public void CheckHitCollectables(float elapsed)
    {
        // Items with a negative moveType are still in place and are tested for pickup or magnet
        // pull; the rest are removed once they finish moving or time out.
        float magRange = CheckMagnetRange();

        for (int i = 0; i < NUM_COLLECTABLES; ++i)
        {
            if (collectables[i] != null)
            {
                if (collectables[i].moveType < 0)
                {
                    Vector2 pos = collectables[i].CentrePos();

                    float yMag = Mathf.Abs(pos.y - theGuy.position.y);
                    float xMag = Mathf.Abs(pos.x - theGuy.position.x);

                    // x is measured in screen widths and y in screen heights, so x is rescaled by
                    // the aspect ratio to make the two distances comparable.
                    xMag *= Screen.width / (float)Screen.height;

                    // Box overlap test using 80% of the combined half sizes, which makes the hit
                    // area slightly smaller than the sprites.
                    if (yMag < 0.8f * (theGuy.halfSize + COLLECT_WIDTH) && xMag < 0.8f * (theGuy.halfSize + COLLECT_WIDTH))
                    {
                        if (collectables[i].typeIdx <= COLLECTABLE_TYPE_XP_MAX)
                        {
                            xp += GetXPMult();
                            collectables[i].StartMoving(1000);

                            SoundManager.The().PlaySFX(SoundManager.SFX_SMALLCOLLECT, 1f, false, pitchCollect);

                            ++pitchCollect;

                            if (pitchCollect > 7)
                            {
                                pitchCollect = 0;
                            }
                        }
                        else
                        {
                            // Maps upgrade types 10 to 15 to slots 0 to 5, e.g. spring 15 goes to
                            // slot 5.
                            int upIdx = collectables[i].typeIdx - COLLECTABLE_TYPE_XP_MAX - 1;

                            // An empty slot takes over the picked-up object. If the slot is taken,
                            // the new item only plays its move-away animation, but the existing
                            // upgrade's time below is renewed.
                            if (currentUpgrades[upIdx] == null)
                            {
                                currentUpgrades[upIdx] = collectables[i];
                                collectables[i] = null;
                                currentUpgrades[upIdx].StartMoving(upIdx);
                            }
                            else
                            {
                                collectables[i].StartMoving(upIdx);
                            }

                            currentUpgrades[upIdx].time = GetCollectableTime(currentUpgrades[upIdx].typeIdx);

                            AddCollectableText(currentUpgrades[upIdx].typeIdx);

                            SoundManager.The().PlaySFX(SoundManager.SFX_POSITIVE1, 1f, true, 0);
                        }
                    }
                    else if (magRange > 0f && yMag < magRange && xMag < magRange)
                    {
                        // The magnet pulls the item straight toward the guy at 1.2 units per
                        // second.
                        Vector2 add = (theGuy.position - pos);

                        add.Normalize();
                        
                        collectables[i].position += 1.2f * elapsed * add;
                    }
                }
                else if (collectables[i].finshedMoving == true || collectables[i].TimeRemove() == true)
                {
                    collectables[i].RemoveControl();
                    collectables[i] = null;
                }
            }
        }
    }

    public override bool Update(float elapsed)
    {
        Color colour = Color.white;

        // While the retry popup exists, the world is frozen and the popup is only updated once any
        // fade-out has finished.
        if (retryPopup != null)
        {
            if (fadeOutTime <= 0f)
            {
                retryPopup.Update(elapsed);
            }
        }
        else
        {
            theGuy.Update(elapsed, colour);
            // Score is derived from position each frame, and UpdateChances reads it before the
            // generation pass.
            goScore = SCORE_MULT * PosOffset();

            UpdateChances();
            CheckPlatformAdd();            
            CheckHitCollectables(elapsed);

            for (int i = 0; i < NUM_PLATFORMS; ++i)
            {
                if (platforms[i] != null)
                {
                    platforms[i].Update(elapsed, Color.white);
                }
            }

            for (int i = 0; i < NUM_COLLECTABLES; ++i)
            {
                if (collectables[i] != null)
                {
                    collectables[i].Update(elapsed, Color.white);
                }
            }

            for (int i = 0; i < NUM_UPGRADES; ++i)
            {
                if (currentUpgrades[i] != null)
                {
                    currentUpgrades[i].Update(elapsed, Color.white);
                }

                // Checked after the update so an upgrade that expires this frame is dropped now.
                if (currentUpgrades[i] != null && currentUpgrades[i].TimeRemove() == true)
                {
                    //remove control
                    currentUpgrades[i].RemoveControl();
                    currentUpgrades[i] = null;
                }
            }
            
            UpdateBackgrounds();

            //check for death
            if (theGuy.position.y < -0.2f)
            {
                Dead();
            }
        }

        // HUD text and the upgrade timer keep updating in both phases.
        UpdateText();
        UpdateUpgradeText(elapsed);

        return base.Update(elapsed);
    }

    public override void OnFadedOut(int option)
    {
        base.OnFadedOut(option);

        // Full teardown before choosing what comes next: this screen's controls, all other UI
        // controls, unused assets, and a garbage collection.
        Cleanup();
        UISystem.RemoveAllControls();
        Resources.UnloadUnusedAssets();
        GC.Collect();

        // A retry restarts with the same character, name and song config; otherwise play returns
        // to the zoo.
        if (bAgain)
        {
            NewGame(theGuy.CurrentPerson, charName, thisConfig);
        }
        else
        {
            game.GoToZoo(100f, true);
        }
    }
}
