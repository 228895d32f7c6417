/*
 * Plays MainScene end to end through the host's typed commands and checks both the printed screen
 * and live objects found by name. Mouse points go through the camera's ScreenPointToRay and the
 * ground raycast, as a player's would. Most tests start from Play, which creates a profile named
 * Bob so scores can be saved. Results land in the per-test database and PlayerPrefs file from
 * Game.
 */
using System.Linq;
using DataAccess;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class MainSceneTests : Game
{
    /// <summary>MainScene reached from the menu with a profile, the game started.</summary>
    static string Play()
    {
        Program.Start();
        // After StartGame, MainScene is loaded within 0.6 s; the menu tests see the switch between
        // 0.4 s and 0.6 s.
        Run("type Bob", "press CreateNewProfil", "press StartGame", "wait 0.6");
        return Run("press Playgame", "wait 0.6");
    }

    /// <summary>
    /// Find&lt;T&gt; fails with a null reference when no object has the name; Exists is the check
    /// that tolerates absence.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static bool Exists(string name) => GameObject.Find(name) != null;

    [Fact]
    public void PlaygameCountsDownAndEndsTheGame()
    {
        Program.Start();
        Run("press StartGame", "wait 0.6");
        Assert.DoesNotContain("[Start panel]", Run("press Playgame"));
        Assert.Contains("Time: 00 : 59", Run("wait 0.5"));
        Assert.Contains("Time: 00 : 05", Run("wait 54"));
        Assert.True(Find<AudioSource>("Calm music(Clone)").isPlaying);
        var screen = Run("wait 5");
        Assert.Contains("[End panel]", screen);
        // With no clicks, the end screen reports 0 $ of damage.
        Assert.Contains("End score: Vous avez causé 0 $ de dégâts!", screen);
        Assert.False(Find<AudioSource>("Calm music(Clone)").isPlaying);
        Assert.True(Find<AudioSource>("Jackpot").isPlaying);
        Assert.False(Find<AudioSource>("Soft music").isPlaying);
        Run("wait 2.1");
        Assert.True(Find<AudioSource>("Soft music").isPlaying);
    }

    [Fact]
    public void AClickShakesTheGroundAndDamagesWhatTheWaveReaches()
    {
        Play();
        // One simple click at (6, 0); 0.2 s later the panic ambiance has not started.
        Run("click 6 0", "wait 0.2");
        Assert.False(Exists("Panic town(Clone)"));
        // By 0.8 s the wave has taken 50 HP from Building A and scored 50, while Building B keeps
        // 100.
        Assert.Contains("Score = 50", Run("wait 0.6"));
        Assert.Equal(50, Find<DestructibleScript>("Building A").HP);
        Assert.Equal(100, Find<DestructibleScript>("Building B").HP);
        Assert.False(Exists("Ground wave(Clone)"));
        Assert.True(Exists("Panic town(Clone)"));
        Assert.True(Exists("Screams(Clone)"));
    }

    [Fact]
    public void DoubleClicksGrowTheFireWaveThenItBlowsUp()
    {
        Play();
        // Four clicks at the same point make repeated double clicks, which grow a fire wave until
        // it blows up.
        Run("click 8 0", "click 8 0", "click 8 0", "click 8 0", "wait 0.1");
        var building = Find<DestructibleScript>("Building A");
        Assert.True(building.isOnFire);
        Assert.True(building.FireFX.activeSelf);
        Assert.NotEqual(0f, building.GetComponent<Rigidbody>().velocity.x);
        Assert.True(Exists("Ambulance(Clone)"));
        // The trailing \n keeps "Score = 5" from also matching 50 or 55; the score then grows to
        // 10 while the building burns.
        Assert.Contains("Score = 5\n", Run("wait 0.1"));
        Assert.Contains("Score = 10\n", Run("wait 1"));
        Run("wait 2");
        Assert.False(Exists("Fire wave(Clone)"));
        Assert.False(building.isOnFire);
        Assert.False(Find<DestructibleScript>("Building B").isOnFire);
    }

    [Fact]
    public void AFireWaveStoppedShortDiesOutWithoutBlowingUp()
    {
        Play();
        // With only two clicks, the fire wave appears but ends within 1.5 s, sets nothing on fire
        // and scores nothing.
        Run("click 8 0", "click 8 0", "wait 0.5");
        Assert.True(Exists("Fire wave(Clone)"));
        Run("wait 1");
        Assert.False(Exists("Fire wave(Clone)"));
        Assert.False(Find<DestructibleScript>("Building A").isOnFire);
        Assert.Contains("Score = 0", Run("wait 0.1"));
    }

    [Fact]
    public void FireSpreadsOnContact()
    {
        Play();
        Run("click -5 5", "click -5 5", "click -5 5", "click -5 5", "wait 0.3");
        Assert.True(Find<DestructibleScript>("Car").isOnFire);
        var person = GameObject.Find("Person 1");
        // Turning off the NavMeshAgent lets the set velocity carry the person into the burning
        // car.
        person.GetComponent<NavMeshAgent>().enabled = false;
        person.transform.position = new Vector3(-3.3f, 0, 5);
        person.GetComponent<Rigidbody>().velocity = new Vector3(-2, 0, 0);
        Assert.False(person.GetComponent<DestructibleScript>().isOnFire);
        Run("wait 0.5");
        Assert.True(person.GetComponent<DestructibleScript>().isOnFire);
    }

    [Fact]
    public void AHeldPressMakesAWindWaveThatFollowsTheMouseAndPushes()
    {
        Play();
        var person = GameObject.Find("Person 1");
        // Holding the press for 0.4 s makes a wind wave, and a pushed person loses its
        // NavMeshAgent so physics can move them.
        Run("down 0 -10", "wait 0.4");
        Assert.True(Exists("Wind wave(Clone)"));
        Assert.False(person.GetComponent<NavMeshAgent>().enabled);
        Assert.NotEqual(0f, person.GetComponent<Rigidbody>().velocity.magnitude);
        Run("move 30 30", "wait 1.5");
        Assert.Equal(30f, GameObject.Find("Wind wave(Clone)").transform.position.x);
        var audio = Find<AudioSource>("Wind");
        Assert.Equal(1f, audio.volume);
        Run("up");
        Assert.False(Exists("Wind wave(Clone)"));
        Assert.True(Exists("Wind"));
        // On release the wind sound is unparented and outlives the wave for a while before it is
        // removed.
        Assert.Null(audio.transform.parent);
        Run("wait 1.5");
        Assert.False(Exists("Wind"));
    }

    [Fact]
    public void DamageIsScoredAndDestroyedThingsAreCrushed()
    {
        Play();
        // One click at the car scores 250 and destroys it, and a Dollar FX panel shows briefly.
        Assert.Contains("Score = 250", Run("click -5 7", "wait 1"));
        Assert.False(Exists("Car"));
        Assert.Contains("[Dollar FX]", Run("wait 0.1"));
        Assert.DoesNotContain("[Dollar FX]", Run("wait 1"));
        var mesh = Find<MeshFilter>("Building A").mesh;
        Run("click 6 0", "wait 1", "click 6 0", "wait 1");
        Assert.Contains("Score = 850", Run("wait 0.1"));
        // Two more hits on Building A swap its mesh, disable its collider and spawn crushing
        // effects, bringing the score to 850.
        Assert.NotEqual(mesh, Find<MeshFilter>("Building A").mesh);
        Assert.False(Find<Collider>("Building A").enabled);
        Assert.True(Exists("Crushing FX(Clone)"));
        Assert.False(Exists("Chaos music(Clone)"));
        Run("click -6 0", "wait 1", "click -6 0", "wait 1");
        Assert.False(Exists("Chaos music(Clone)")); // 1450 now, but the music turns on the next points past 1000
        Run("click 0 11", "wait 1");
        Assert.True(Exists("Chaos music(Clone)"));
        Assert.False(Find<AudioSource>("Calm music(Clone)").isPlaying);
    }

    [Fact]
    public void PauseStopsTimeAndUnpauseRunsItAgain()
    {
        Play();
        // Three seconds paused leave the clock at 59; one second unpaused brings it to 58.
        var screen = Run("press PauseGame", "wait 3");
        Assert.Contains("[Pause panel]", screen);
        Assert.Contains("Time: 00 : 59", screen);
        screen = Run("press UnPauseGame", "wait 1");
        Assert.DoesNotContain("[Pause panel]", screen);
        Assert.Contains("Time: 00 : 58", screen);
    }

    [Fact]
    public void QuitGameAfterTheEndSavesTheScoreAndGoesBackToTheMenu()
    {
        Play();
        // One click scores 50, then waiting out the full 60 s ends the round before QuitGame.
        Run("click 6 0", "wait 60");
        var menu = Run("press QuitGame");
        Assert.Contains("== MenuScene ==", menu);
        Assert.Contains("Profile: Bob : 50", menu);
        Assert.Equal(50, PlayerPrefs.GetInt("currentScore"));
        // QuitGame keeps the score both in PlayerPrefs under currentScore and on the server under
        // Bob.
        Assert.Equal(50, Connector.GetBestScore("Bob").Value);
    }

    [Fact]
    public void RestartGameSavesOnlyABetterScoreThatEntersTheTopHundred()
    {
        Play();
        Run("wait 60");
        Assert.Contains("== MainScene ==", Run("press restartGame"));
        Assert.Null(Connector.GetBestScore("Bob")); // 0 does not beat the profile's score
        using (var db = new SqliteConnection("Data Source=" + Database))
        {
            db.Open();
            var insert = db.CreateCommand();
            // Fills the table with 100 rows named Top scoring 101 to 200, so a score of 50 no
            // longer ranks in the top hundred.
            insert.CommandText = "WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 100) INSERT INTO scores(name, value) SELECT 'Top', 100 + i FROM n";
            insert.ExecuteNonQuery();
        }
        Run("press Playgame", "wait 0.6", "click 6 0", "wait 60", "press restartGame");
        // The better score still reaches PlayerPrefs, but the server gets nothing.
        Assert.Equal(50, PlayerPrefs.GetInt("currentScore"));
        Assert.Null(Connector.GetBestScore("Bob"));
    }

    [Fact]
    public void StopSoundSwitchesTheSpriteAndTheVolume()
    {
        Play();
        var button = Find<StopSoundScript>("Sound button");
        Run("press StopSound");
        Assert.Equal(0f, AudioListener.volume);
        // Each press toggles AudioListener.volume between 0 and 1 and swaps the button sprite to
        // match.
        Assert.Same(button.soundOff, button.buttonImage.sprite);
        Run("press StopSound");
        Assert.Equal(1f, AudioListener.volume);
        Assert.Same(button.soundOn, button.buttonImage.sprite);
    }

    [Fact]
    public void PeopleWalkFromTargetToTarget()
    {
        Play();
        GameObject.Find("Person 2").SetActive(false);
        var people = Find<PeopleScript>("Person 1");
        var first = people.target;
        Run("wait 11");
        Assert.NotSame(first, people.target);
        // After 11 s the person has a new target, and the agent's destination is that target's
        // position.
        Assert.Equal(people.target.position, people.agent.destination);
    }

    [Fact]
    public void AmbianceFadesAndScreams()
    {
        Play();
        Assert.True(Find<AudioSource>("Nature(Clone)").volume > 0);
        Assert.True(Find<AudioSource>("Calm town(Clone)").volume > 0);
        var panic = Find<AmbianceManagerScript>("Ambiance manager").TownPanicAudio;
        // With VitesseTransition set to 1 and VolumeMax to 0.5, the asserted panic volume after
        // 1.5 s lies between 0.1 and 0.52.
        panic.VitesseTransition = 1;
        panic.VolumeMax = 0.5f;
        Run("click 30 30", "wait 1.5");
        Assert.False(Exists("Calm town(Clone)"));
        Assert.InRange(Find<AudioSource>("Panic town(Clone)").volume, 0.1f, 0.52f);
        Run("click 8 0", "click 8 0", "click 8 0", "click 8 0", "wait 9.5");
        // The fire-wave blast brings an ambulance, which is gone 1.5 s later.
        Assert.True(Exists("Ambulance(Clone)"));
        Run("wait 1.5");
        Assert.False(Exists("Ambulance(Clone)"));

        // A static field keeps its value across tests in the same process, so it is cleared before
        // expecting a scream.
        SendWilhelmScript.HasScreamedAlready = false;
        var person = GameObject.Find("Person 1");
        Run("down -3 0", "wait 0.4");
        person.transform.position = new Vector3(-6, 0, 0);
        Run("wait 1");
        Assert.True(Exists("Wilhelm scream(Clone)"));
        Run("up");
    }
}
