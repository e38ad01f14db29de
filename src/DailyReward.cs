/*
 * Shows a daily login reward. Start registers RewardGiven with DailyRewards. RewardGiven stores
 * the day, fills the rewards popup and hooks a per-frame Update through Middleware. When the
 * popup's button is clicked, Update removes the popup, unhooks itself and adds (day+1) × 25 coins
 * to the saved total.
 */
using UnityEngine;
using Priralin;

public class DailyReward
{
	static UIControl_Container popUp;
	
	static int day = -1;
	static int dailyAmount = 25;
	
	public static void Start()
	{
		DailyRewards.StartCheck(new DailyRewards.GiveRewardCallback(RewardGiven));
	}
	private static void RewardGiven(int day)
	{
		Debug.Log("Reward given!!! day:"+day);
		DailyReward.day = day;
		//---pop up the info
		popUp = Priralin.UISystem.CreateControl<UIControl_Container>("rewards");
		if(popUp!=null)
		{
			UIControl_Label label = popUp.FindControl<UIControl_Label>("daynumber", true);
			if(label!=null)
			{
				label.text = "Day "+(day+1);
			}
			label = popUp.FindControl<UIControl_Label>("quantity", true);
			if(label!=null)
			{
				// The day is zero-based. Example: day 2 shows "Day 3" and "25 x 3 = 75", the same
				// amount Update pays out.
				label.text = dailyAmount+" x "+(day+1)+" = "+((day+1)*dailyAmount);
			}
			game.The.ui.Add<UIControl_Container>(popUp, true);
			//---have an update static funtion 
			Middleware.AddUpdateDelegate(new Middleware.UpdateDelegate(Update));
		}
	}
	private static void Update()
	{
		// Takes the first button found in the popup as the close button.
		UIControl_Button cancelButton = popUp.FindControl<UIControl_Button>(true);
		if(cancelButton!=null && cancelButton.Clicked())
		{
			game.The.ui.Remove(popUp);
			Middleware.RemoveUpdateDelegate(new Middleware.UpdateDelegate(Update));
			popUp = null;
			int bonusCoins = (day+1) * dailyAmount;
			PlayerPrefs.SetInt("Total_Coins", PlayerPrefs.GetInt ("Total_Coins", 0) + bonusCoins);	
			SoundManager.The().PlaySFX(SoundManager.SFX_POSITIVE0, 1f, true, 0);																				
		}
	}
}
