using UnityEngine;
using Xunit;

public class StoreTests
{
    [Fact]
    public void StoreSellsTheMonstersAndTheZooListsWhatWasBought()
    {
        Play.Start("game");
        Play.Do("wait 1", "click Store_Button_Shop", "wait 1.5");
        Assert.Equal("StoreScreen", game.CurrentScreen.GetType().Name);
        Assert.Equal(15, ((ListScreen)game.CurrentScreen).menuOptions.Length);
        Assert.Contains("\"Coins: 150\"", Play.Screen());

        Play.Do("click Button_Blob", "wait 0.2");
        Assert.Contains("\"Rarity:3\"", Play.Screen());
        Play.Do("click Store_Button_Buy", "wait 2");
        Assert.Equal("ZooScreen", game.CurrentScreen.GetType().Name);
        Assert.Contains("Button_Blob", Play.Screen());
        Assert.Equal(50, PlayerPrefs.GetInt("Total_Coins", 0));
        Assert.DoesNotContain("Error", Play.Output);
    }

    [Fact]
    public void DebugMenuGetCoinsAddsFiveHundred()
    {
        Play.Start("game");
        Play.Do("wait 1", "debug");
        Assert.Contains("debug 0: Get Coins", Play.Output);
        Play.Do("debug 0", "click Store_Button_Shop", "wait 1.5");
        Assert.Contains("\"Coins: 650\"", Play.Screen());
    }

    [Fact]
    public void FirstStartSchedulesSevenReminders()
    {
        Play.Start("game");
        Play.Do("wait 1");
        Assert.Equal(8, Play.Output.Split("] scheduled for ").Length);
        Assert.Contains("scheduled for " + System.DateTime.Now.AddDays(448).AddHours(-1).ToString("yyyy-MM-dd"), Play.Output);
    }
}
