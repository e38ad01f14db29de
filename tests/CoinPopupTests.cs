using UnityEngine;
using Xunit;

public class CoinPopupTests
{
    [Fact]
    public void AfterAJumpRunThePopupsPayOneAfterAnotherAndOnlyARecordedDoublerDoubles()
    {
        Play.Start("game");
        Play.Do("wait 1", "click rewards_close", "click Store_Button_Shop", "wait 1.5", "click Button_Blob", "wait 0.2", "click Store_Button_Buy", "wait 2");
        PlayerPrefs.SetInt("CharacterLevel_0", 3);
        Play.Do("click Button_Blob", "wait 0.2", "click Store_Button_Go", "wait 30", "click Store_Button_Zoo", "wait 2");
        string[] messages = { "Blob LEVEL UP!\\n   Level: 2", "Blob LEVEL UP!\\n   Level: 3", "Blob Awarded\\nThe Gold Star!", "Got any Monster to\\n   Level: 3" };
        int[] coins = { 100, 125, 225, 250 };
        for (int i = 0; i < messages.Length; i++)
        {
            Assert.Contains("\"" + messages[i] + "\\n    Coins Gained\"", Play.Screen());
            Assert.Equal(coins[i], PlayerPrefs.GetInt("Total_Coins", 0));
            Play.Do("click Store_Button_Yay", "wait 2");
        }

        Assert.Contains("\"Buy a Coin Doubler\\nFor Only USD 0.99", Play.Screen());
        Play.Do("click Store_Button_Yay", "wait 2");
        Assert.Equal("IAPScreen", game.CurrentScreen.GetType().Name);
        Assert.Contains("purchase of " + IAPScreen.coinDoublerItemId + " failed: not paid", Play.Output);
        Assert.Equal(250, PlayerPrefs.GetInt("Total_Coins", 0));

        InAppPurchaseManager.Get().RecordPurchase(IAPScreen.coinDoublerItemId);
        PlayerPrefs.SetInt("CharacterLevel_0", 4);
        Play.Do("click IAP_Back", "wait 1.5", "click Store_Button_Zoo", "wait 1.5", "click Button_Blob", "wait 0.2", "click Store_Button_Go", "wait 30", "click Store_Button_Zoo", "wait 2");
        string screen = Play.Screen();
        Assert.Contains("\"Blob LEVEL UP!\\n   Level: 4\\n25 Coins Doubled To\"", screen);
        Assert.Contains("\"50\"", screen);
        Assert.Equal(300, PlayerPrefs.GetInt("Total_Coins", 0));
        Assert.DoesNotContain("Error", Play.Output);
    }

    [Fact]
    public void ANewScreenSizeLaysTheZooOutAgainAndLosingFocusEndsASingRun()
    {
        Play.Start("game");
        Play.Do("wait 1", "size 800 600");
        Assert.Contains("Store_Topbox [0,0 800x", Play.Screen());

        game.StartMusicGame(0, 0, Play.SingConfig(), "Blob", 3);
        Play.Do("wait 1");
        Assert.DoesNotContain("Store_Button_Again", Play.Screen());
        Play.Do("focus off", "wait 1.2");
        Assert.Contains("Store_Button_Again", Play.Screen());
        Assert.DoesNotContain("Error", Play.Output);
    }
}
