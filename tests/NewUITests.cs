using UnityEngine;
using Xunit;

public class NewUITests
{
    [Fact]
    public void FirstStartShowsTheDailyRewardAndClosingItPaysTheCoins()
    {
        Play.Start("game");
        Play.Do("wait 1");
        string screen = Play.Screen();
        Assert.Contains("daynumber [312,224 400x80] \"Day 1\"", screen);
        Assert.Contains("quantity [312,334 400x80] \"25 x 1 = 25\"", screen);
        Assert.Equal(150, PlayerPrefs.GetInt("Total_Coins", 0));

        Play.Do("click rewards_close", "wait 0.1");
        Assert.DoesNotContain("rewards", Play.Screen());
        Assert.Equal(175, PlayerPrefs.GetInt("Total_Coins", 0));
    }

    [Fact]
    public void CampaignMapOpensLevelsInTurnAndTheChosenOneFillsThePanel()
    {
        Play.Start("game");
        Play.Do("wait 1");
        game.StartCampaignProgress();
        Play.Do("wait 0.1");
        string screen = Play.Screen();
        Assert.Contains("level_1 [340,60 120x110]\n", screen);
        Assert.Contains("level_2 [470,60 120x110] disabled\n", screen);
        Assert.DoesNotContain("LevelTitle", screen);

        Play.Do("click level_2", "wait 0.1");
        Assert.DoesNotContain("LevelTitle", Play.Screen());
        Play.Do("click level_1", "wait 0.1");
        Assert.Contains("LevelTitle [20,40 260x60] \"Level 1\"", Play.Screen());

        Play.Do("key A", "click level_2", "wait 0.1");
        screen = Play.Screen();
        Assert.Contains("LevelTitle [20,40 260x60] \"Level 2\"", screen);
        Assert.Contains("level_1 [340,60 120x110]\n", screen);
        Assert.Contains("level_2 [470,60 120x110] selected\n", screen);
    }
}
