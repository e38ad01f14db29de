using System.Reflection;
using UnityEngine;
using Xunit;

public class JumpTests
{
    [Fact]
    public void ZooPlayRunsTheMonsterTapsJumpAndAFallEndsInTheRetryPopup()
    {
        Play.Start("game");
        Play.Do("wait 1", "click rewards_close", "click Store_Button_Shop", "wait 1.5", "click Button_Blob", "wait 0.2", "click Store_Button_Buy", "wait 2");
        Play.Do("click Button_Blob", "wait 0.2", "click Store_Button_Play", "wait 2");
        JumpGuy guy = game.jumpScreen.theGuy;
        float distance = game.jumpScreen.goScore;
        float groundY = guy.position.y;
        Assert.True(distance > 0f);

        Play.Do("tap", "wait 0.5");
        Assert.True(guy.position.y > groundY + 0.2f);
        Assert.True(game.jumpScreen.goScore > distance);

        Play.Do("wait 30");
        Assert.Contains("Store_Button_Again", Play.Screen());
        Assert.Equal(game.jumpScreen.goScore, PlayerPrefs.GetFloat("BestCharDist_0", 0f));
        Assert.DoesNotContain("Error", Play.Output);

        // Again (past the advert notice) starts a new run that fades in over 1.1 s, not behind black.
        Play.Do("click Store_Button_Again", "wait 3.5", "click Store_Button_MissOut", "wait 0.7");
        Assert.True(game.jumpScreen.goScore < 1f);
        Play.Do("wait 1.2");
        Assert.Equal(-1f, typeof(GameScreen).GetField("fadeAlpha", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.jumpScreen));
    }

    /// <summary>
    /// The generator assumes one jump at the starting speed clears its widest hole (the missed
    /// column and holeSize 3 more) and reaches the level above.
    /// </summary>
    [Fact]
    public void OneJumpAtTheStartingSpeedClearsTheWidestHoleAndReachesTheLevelAbove()
    {
        game.jumpScreen = new JumpScreen();
        for (int i = 0; i < 30; i++)
        {
            if (i < 16 || i > 19)
            {
                game.jumpScreen.AddPlatform(new Vector2(i * JumpScreen.PLATFORM_WIDTH, 0.1f));
            }
        }
        game.jumpScreen.AddPlatform(new Vector2(26 * JumpScreen.PLATFORM_WIDTH, 0.35f));
        game.jumpScreen.AddPlatform(new Vector2(27 * JumpScreen.PLATFORM_WIDTH, 0.35f));

        JumpGuy guy = game.jumpScreen.theGuy;
        guy.position = new Vector2(0.2f, 0.2f);
        guy.aimSpeed = 0.4f;
        guy.soundName = "Bell";
        guy.LoadSounds();
        guy.AddControl();
        guy.Going = true;

        RunTo(guy, 16 * JumpScreen.PLATFORM_WIDTH - 0.01f);
        guy.StartJump();
        RunTo(guy, 26 * JumpScreen.PLATFORM_WIDTH - 0.4f);
        Assert.Equal(0.1f + guy.halfSize, guy.position.y);

        guy.StartJump();
        RunTo(guy, 28 * JumpScreen.PLATFORM_WIDTH - 0.01f);
        Assert.Equal(0.35f + guy.halfSize, guy.position.y);
    }

    private static void RunTo(JumpGuy guy, float x)
    {
        while (guy.position.x < x)
        {
            guy.Update(Time.deltaTime, Color.white);
        }
    }
}
