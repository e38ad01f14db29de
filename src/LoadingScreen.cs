/*
 * Shows a short loading screen: activation clears the UI and starts background music, and Update
 * starts a 0.1-second fade-out once more than a tenth of a second has passed. When the fade ends,
 * OnFadedOut frees unused assets, gives a first-time player 150 coins, schedules reminder
 * notifications, starts the daily reward and moves to the zoo.
 */
using UnityEngine;
using System;

public class LoadingScreen : GameScreen
{
    float readyTimer;
    bool fadedOut;

    public LoadingScreen()
    {
        
    }

    public override void Init()
    {
        base.Init();
    }

    public override void OnActivate()
    {      
  		RecreateUI();
        game.PlayNextBackground(game.MUSIC_VOLUME);

        readyTimer = 0;
    }

    public override void OnDeactivate()
    {   
        UISystem.RemoveAllControls();
    }

    public override void OnScreenResChanged()
    {
        RecreateUI();
    }

    private void RecreateUI()
    {
        UISystem.RemoveAllControls();
    }
    
    private void SetProgressUI(float progress)
    {
        SetMessage("Loading ..");
    }

    private void SetMessage(string message)
    {
        UIControl_TextWithBackground progressText = UISystem.GetControlByName("Loading_Content") as UIControl_TextWithBackground;
        progressText.SetText(message);
    }

    public override bool Update(float elapsed)
    {
        RecreateUI();

        // Counts Time.deltaTime rather than the elapsed argument, and fadedOut keeps the fade from
        // starting twice.
        readyTimer += Time.deltaTime;
        if (readyTimer > 0.1f && fadedOut == false)
        {
            FadeOut(0.1f, -1);
            fadedOut = true;
        }

        return base.Update(elapsed);
    }

    void ScheduleNotifications()
    {
        LocalNotifications.CancelAll();
        DateTime reminderTime;
        // The gap doubles each pass, so the seven reminders fall 7, 14, 28, 56, 112, 224 and 448
        // days ahead, each moved one hour earlier.
        int days = 7;

        for (int i = 0; i < 7; i++)
        {            
            reminderTime = DateTime.Now.AddDays(days);
            reminderTime = reminderTime.AddHours(-1);
            days *= 2;
            LocalNotifications.Schedule(reminderTime, "Come and visit Monster Jump, your monsters are getting lonely!", "Monster Jump", "");
        }
    }

    public override void OnFadedOut(int option)
    {
        UISystem.RemoveAllControls();
        Resources.UnloadUnusedAssets();
        GC.Collect();

        if (!PlayerPrefs.HasKey("Total_Coins"))
            PlayerPrefs.SetInt("Total_Coins", 150);

        ScheduleNotifications();

        DailyReward.Start();

        game.GoToZoo(-1, true);
    }
}
