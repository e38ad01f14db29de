using UnityEngine;

/// <summary>
/// Coin purchase screen: a button for each item the billing has, with its title, description and
/// price, the player's coins and a back button to the store. It pays the coins of the coin packs
/// bought.
/// </summary>
public class IAPScreen : GameScreen
{
    public static string coinDoublerItemId = "com.priralin.coindoubler";
    public bool forceBuy;

    private UIControl_Text ctrl_Coins = null;

    public override void OnActivate()
    {
        base.OnActivate();
        RecreateUI();

        // Set by game.GoToIAPScreen when the coin doubler offer was taken.
        if (forceBuy)
        {
            InAppPurchaseManager.Get().RequestPurchase(coinDoublerItemId);
        }
    }

    public override void OnDeactivate()
    {
        UISystem.RemoveAllControls();
    }

    public override void OnScreenResChanged()
    {
        RecreateUI();
    }

    public override bool Update(float elapsed)
    {
        // Runs every frame, so a purchase that ends while the screen is open is paid at once.
        PayForCoinPacks();

        for (int i = 0; i < InAppPurchaseManager.Get().GetAvailableItemCount(); i++)
        {
            if (UISystem.ButtonClicked("IAP_Item" + i))
            {
                InAppPurchaseManager.Get().RequestPurchase(InAppPurchaseManager.Get().GetAvailableItemData(i).itemId);
                return true;
            }
        }

        if (UISystem.ButtonClicked("IAP_Back"))
        {
            FadeOut(0.5f, -1);
            return true;
        }

        return base.Update(elapsed);
    }

    public override void OnFadedOut(int option)
    {
        game.GoToStore(1);
    }

    /// <summary>
    /// Items 0 to 2 are the coin packs, in GetCoinsForIAP's order. Each pack's count paid for is
    /// kept in PlayerPrefs, and every one bought above it pays that pack's coins once.
    /// </summary>
    private void PayForCoinPacks()
    {
        for (int i = 0; i < 3; i++)
        {
            string itemId = InAppPurchaseManager.Get().GetAvailableItemData(i).itemId;
            int paid = PlayerPrefs.GetInt("IAPPaid" + i, 0);
            int bought = InAppPurchaseManager.Get().GetPurchasedQuantity(itemId);
            if (bought > paid)
            {
                int totalCoins = PlayerPrefs.GetInt("Total_Coins", 150);
                totalCoins += (bought - paid) * game.GetCoinsForIAP(i);
                PlayerPrefs.SetInt("Total_Coins", totalCoins);
                PlayerPrefs.SetInt("IAPPaid" + i, bought);
                ctrl_Coins.SetText("Coins: " + totalCoins);
            }
        }
    }

    private void RecreateUI()
    {
        UISystem.RemoveAllControls();

        UIControl0 background = UISystem.CreateAndAddControl("IAP_Background");
        background.SetDimensions(new Rect(0, 0, Screen.width, Screen.height));

        ctrl_Coins = UISystem.CreateAndAddControl("IAP_Coins") as UIControl_Text;
        ctrl_Coins.SetPos(Screen.width * 0.5f, Screen.height * 0.03f);
        ctrl_Coins.SetText("Coins: " + PlayerPrefs.GetInt("Total_Coins", 150));

        // The items stack down the middle of the screen below the coins.
        float yPos = Screen.height * 0.12f;
        for (int i = 0; i < InAppPurchaseManager.Get().GetAvailableItemCount(); i++)
        {
            InAppPurchaseItemData data = InAppPurchaseManager.Get().GetAvailableItemData(i);

            UIControl0 button = UISystem.CreateAndAddControl("IAP_Item");
            button.SetName("IAP_Item" + i);
            button.ScaleUnifomlyToPixels((int)(Screen.height * 0.16f), UIControl0.Axis.Y);
            button.SetPos((Screen.width - button.Width()) / 2f, yPos);
            yPos += button.Height() * 1.05f;

            // The texts are children of the button, placed relative to it.
            UIControl_Text title = UISystem.CreateAndAddControl("IAP_Title") as UIControl_Text;
            button.AddChild(title);
            title.SetPos(button.Width() * 0.4f, button.Height() * 0.15f);
            title.SetText(data.title);

            UIControl_Text description = UISystem.CreateAndAddControl("IAP_Description") as UIControl_Text;
            button.AddChild(description);
            description.SetPos(button.Width() * 0.4f, button.Height() * 0.5f);
            description.SetText(data.description);

            UIControl_Text price = UISystem.CreateAndAddControl("IAP_Price") as UIControl_Text;
            button.AddChild(price);
            price.SetPos(button.Width() * 0.85f, button.Height() * 0.5f);
            price.SetText(data.currency + " " + data.price);
        }

        UIControl0 back = UISystem.CreateAndAddControl("IAP_Back");
        back.ScaleUnifomlyToPixels((int)(Screen.height * 0.1f), UIControl0.Axis.Y);
        back.SetPos(Screen.width * 0.02f, Screen.height * 0.98f - back.Height());
    }
}
