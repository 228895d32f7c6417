/*
 * Drives MenuScene through Program.Start and typed commands, against the per-test score server and
 * PlayerPrefs file from Game. Assertions read the printed screen, so a window counts as shown when
 * its bracketed name appears.
 */
using System.Linq;
using DataAccess;
using UnityEngine;
using Xunit;

public class MenuSceneTests : Game
{
    [Fact]
    public void FirstStartOpensTheProfileWindowAndShowsTheBestScore()
    {
        // Scores are saved before the first start so the menu has a best score to show.
        Connector.AddScore("Ann", 10);
        Connector.AddScore("Bob", 30);
        var screen = Program.Start();
        Assert.Contains("[Profile window]", screen);
        // With no profile yet, the profile window opens without a back button and the menu stays
        // hidden.
        Assert.DoesNotContain("[Back button]", screen);
        Assert.DoesNotContain("[Menu window]", screen);
        Assert.Contains("Best score: Bob : 30", screen);
    }

    [Fact]
    public void AnUnreachableDatabaseShowsTheConnectionError()
    {
        // A port with nothing listening makes the best-score lookup fail, and the menu shows the
        // connection error text.
        Connector.connexionString = $"Data Source=127.0.0.1,{ClosedPort()};Connect Timeout=3";
        Assert.Contains("Best score: Erreur de connection", Program.Start());
    }

    [Fact]
    public void AProfileIsSavedAndFoundAtTheNextStart()
    {
        Program.Start();
        var screen = Run("type Bob", "press CreateNewProfil");
        Assert.Contains("[Menu window]", screen);
        Assert.Contains("Profile: Bob : 0", screen);
        // Starting again reloads the menu, and the saved profile skips the profile window.
        screen = Program.Start();
        Assert.Contains("[Menu window]", screen);
        Assert.Contains("Profile: Bob : 0", screen);
        Assert.Contains("Name: Bob", screen);
        Assert.DoesNotContain("[Profile window]", screen);
    }

    [Fact]
    public void CreatingAProfileWarnsOfAnEmptyNameAndOfLosingTheData()
    {
        Program.Start();
        Assert.Contains("[No name warning]", Run("press CreateNewProfil"));
        Assert.DoesNotContain("[No name warning]", Run("press NoNameWArningClear"));
        // Reopening the profile window with a profile saved, then typing a new name, raises the
        // data-loss warning.
        Run("type Bob", "press CreateNewProfil", "press ProfilWindow");
        Assert.Contains("[Data warning]", Run("type Ann", "press CreateNewProfil"));
        Assert.DoesNotContain("[Data warning]", Run("press undoChanges"));
        // undoChanges clears the name field.
        Assert.Equal("", Engine.Live().Select(g => g.GetComponent<UnityEngine.UI.InputField>()).First(f => f != null).text);
        // ApplyChanes accepts the new name and returns to the menu.
        var screen = Run("type Ann", "press CreateNewProfil", "press ApplyChanes");
        Assert.Contains("Name: Ann", screen);
        Assert.Contains("[Menu window]", screen);
    }

    [Fact]
    public void ProfilWindowAndBackToMenuMoveBetweenWindows()
    {
        Program.Start();
        Run("type Bob", "press CreateNewProfil");
        var screen = Run("press ProfilWindow");
        Assert.Contains("[Profile window]", screen);
        Assert.Contains("[Back button]", screen);
        Assert.DoesNotContain("[Menu window]", screen);
        screen = Run("press BackToMenu");
        Assert.Contains("[Menu window]", screen);
        Assert.DoesNotContain("[Profile window]", screen);
    }

    [Fact]
    public void StartGameLoadsMainSceneOnceTheSoundHasPlayed()
    {
        Program.Start();
        Assert.Contains("== MenuScene ==", Run("press StartGame", "wait 0.4"));
        // The scene switches between 0.4 s and 0.6 s after StartGame.
        Assert.Contains("== MainScene ==", Run("wait 0.2"));
    }

    [Fact]
    public void ShowHightScoreListsTheTwentyBestInOrder()
    {
        // 25 players score 10 to 250, so only the top 20, P25 down to P6, are listed.
        for (int i = 1; i <= 25; i++) Connector.AddScore("P" + i, i * 10);
        Program.Start();
        var screen = Run("press ShowHightScore");
        Assert.Contains("[High scores window]", screen);
        Assert.Equal(20, screen.Split('\n').Count(l => l.Contains("Rank:")));
        Assert.Contains("  Rank: 1\n  Player: P25\n  Value: 250\n", screen);
        Assert.Contains("  Rank: 20\n  Player: P6\n  Value: 60\n", screen);
    }

    [Fact]
    public void QuitGameQuitsTheApplication()
    {
        Program.Start();
        Run("press QuitGame");
        // QuitGame only asks the engine to quit, and the host's main loop checks that flag.
        Assert.True(Engine.QuitRequested);
    }
}
