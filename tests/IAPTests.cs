using UnityEngine;
using Xunit;

public class IAPTests
{
    [Fact]
    public void GetMoreListsTheItemsAndOnlyARecordedCoinPackPays()
    {
        Play.Start("game");
        Play.Do("wait 1", "click Store_Button_Shop", "wait 1.5", "click Button_Gloop", "wait 0.2", "click Store_Button_GetMore", "wait 1.5");
        string screen = Play.Screen();
        Assert.Contains("screen: IAPScreen", screen);
        foreach (string text in new string[] { "Coin Purse", "Big Coin Bag", "Huge Coin Chest", "Coin Doubler", "USD 0.99", "USD 2.99", "USD 5.99" })
        {
            Assert.Contains("\"" + text + "\"", screen);
        }

        string bag = InAppPurchaseManager.Get().GetAvailableItemData(1).itemId;
        Play.Do("click IAP_Item1", "wait 0.2");
        Assert.Contains("purchase of " + bag + " failed: not paid", Play.Output);
        Assert.Equal(150, PlayerPrefs.GetInt("Total_Coins", 0));

        InAppPurchaseManager.Get().RecordPurchase(bag);
        Play.Do("wait 0.2");
        Assert.Contains("\"Coins: 2650\"", Play.Screen());
        Play.Do("click IAP_Back", "wait 1.5");
        Assert.Equal("StoreScreen", game.CurrentScreen.GetType().Name);
        Assert.Equal(2650, PlayerPrefs.GetInt("Total_Coins", 0));
        Assert.DoesNotContain("Error", Play.Output);
    }
}
