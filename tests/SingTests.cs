using System.Globalization;
using System.Threading;
using UnityEngine;
using Xunit;

public class SingTests
{
    [Fact]
    public void LanePressesHitOrMissAndTheEmptiedLifeBarBringsTheRetryPopup()
    {
        Play.Start("game");
        Play.Do("wait 1");
        game.GotoChooseScreen(0, 0, Play.SingConfig(), "Blob", 3);
        Play.Do("wait 0.1");
        Assert.Contains("\"   Sing\\n Best Time\\n --:--\"", Play.Screen());
        Play.Do("click opt_sing_button");
        Assert.Equal("SingScreen", game.CurrentScreen.GetType().Name);

        // Tune 0's first note, on lane 1, is at the line after 3 seconds; no note near lane 4.
        Play.Do("wait 3", "click PressButton_1", "wait 0.1");
        string screen = Play.Screen();
        Assert.Contains("XP: 1", screen);
        Assert.DoesNotContain("Cross_Image", screen);
        Play.Do("click PressButton_4");
        Assert.Contains("Cross_Image", Play.Screen());
        game.ParticleManager.RemoveAllParticles();
        Assert.DoesNotContain("Cross_Image", Play.Screen());

        // Survival is timed by the system clock, so some real time passes before the notes run out.
        Thread.Sleep(500);
        Play.Do("wait 15");
        Assert.Contains("\"Best Time For Blob!!", Play.Screen());
        Assert.True(PlayerPrefs.GetFloat("BestCharTime_0", 0) >= 0.25f);
        Assert.DoesNotContain("Error", Play.Output);
    }

    /// <summary>
    /// Tune 0's first two notes are at 1 and 1.25 seconds, read the same where a comma is the
    /// decimal separator, for one tune and for all tunes in a loop (tune 11).
    /// </summary>
    [Theory]
    [InlineData(0)]
    [InlineData(11)]
    public void NoteTimesReadTheSameWhereACommaIsTheDecimalSeparator(int tune)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Play.Start("game");
            Play.Do("wait 1");
            game.GotoChooseScreen(tune, 0, Play.SingConfig(), "Blob", 3);
            Play.Do("wait 0.1", "click opt_sing_button", "wait 0.1");
            Assert.Equal(0.25f * 5f, game.MainScreen.GetCheckTime(1) - game.MainScreen.GetCheckTime(0), 3);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
