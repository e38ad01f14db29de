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
        // A second press during the fade-out pays nothing more.
        Play.Do("click Store_Button_Buy", "click Store_Button_Buy", "wait 2");
        Assert.Equal("ZooScreen", game.CurrentScreen.GetType().Name);
        Assert.Contains("Button_Blob", Play.Screen());
        Assert.Equal(50, PlayerPrefs.GetInt("Total_Coins", 0));
        Assert.DoesNotContain("Error", Play.Output);

        // A monster with no icon gets its stars in the middle of its button.
        MenuOption option = new MenuOption();
        option.name = "Nib";
        option.description = "Tiny";
        option.characterIndex = 0;
        option.CreateUI(0f, UIControlFactory.Instance().CreateControl("Store_Scroller") as UIControl_Scroller, 0f, false);
        UIControl0 button = UISystem.GetControlByName("Button_Nib");
        Assert.Equal(button.Width() / 2f, option.ctrl_Stars[0].GetPos().x + button.Height() * 0.4f, 1);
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
