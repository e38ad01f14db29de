using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void ScoreShowsHundredthsWithTwoDigits()
    {
        Assert.Equal("    12.05 seconds ", game.ScoreToString(1205));
    }

    [Fact]
    public void GroundHoleIsTheMissedColumnAndHoleSizeMore()
    {
        JumpScreen jump = new JumpScreen();
        jump.theGuy.position = new Vector2(0.2f, 0.4f);
        jump.platformChance[0] = 0f;
        jump.holeSkip = 10;
        jump.holeSize = 2;
        jump.CheckPlatformAdd();

        List<int> ground = new List<int>();
        foreach (Platform p in jump.platforms)
        {
            if (p != null)
            {
                ground.Add((int)System.Math.Round(p.position.x / JumpScreen.PLATFORM_WIDTH));
            }
        }
        Assert.Equal(new int[] { 3, 4, 5, 6, 7, 8 }, ground.ToArray());
    }

    [Fact]
    public void ReusedCollectableSlotTakesTheNewType()
    {
        JumpScreen jump = new JumpScreen();
        for (int i = 0; i <= JumpScreen.NUM_COLLECTABLES; i++)
        {
            jump.AddCollectable(new Vector2(0, 0), i < JumpScreen.NUM_COLLECTABLES ? JumpScreen.COLLECTABLE_TYPE_COIN : JumpScreen.COLLECTABLE_TYPE_MAGNET);
        }
        Assert.Equal(JumpScreen.COLLECTABLE_TYPE_MAGNET, jump.collectables[0].typeIdx);
    }

    private class CountingScreen : GameScreen
    {
        public int fadedOut = 0;

        public override void OnFadedOut(int option)
        {
            fadedOut++;
        }
    }

    [Fact]
    public void AFinishedFadeOutCallsOnFadedOutOnce()
    {
        CountingScreen screen = new CountingScreen();
        screen.Init();
        screen.FadeOut(0.1f);
        for (int i = 0; i < 30; i++)
        {
            screen.Update(1f / 60f);
            screen.OnGUI();
        }
        Assert.Equal(1, screen.fadedOut);
    }

    [Fact]
    public void AskingForThePlayingTrackCancelsAPendingSwitch()
    {
        Play.Start("game");
        Play.Do("wait 1");
        SoundManager.The().PlayBackground(1, 1f, 0.6f);
        SoundManager.The().PlayBackground(0, 1f, 0.6f);
        Play.Do("wait 2");
        Assert.Contains("music: AdventuresOfChampions", Play.Screen());
    }
}
