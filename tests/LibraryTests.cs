/*
 * Tests the AlmeVel.Core helpers on plain values, then the DataAccess Connector against the
 * per-test score server from Game, including how it wraps connection failures.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AlmeVel.Core;
using DataAccess;
using UnityEngine;
using Xunit;
using Core = AlmeVel.Core.Extensions;

public class ExtensionsTests
{
    [Fact]
    public void MaxByAndMinByPickTheElementOfTheBiggestAndSmallestKey()
    {
        var words = new[] { "bb", "a", "ccc", "dd" };
        Assert.Equal("ccc", Core.MaxBy(words, w => w.Length));
        Assert.Equal("a", Core.MinBy(words, w => w.Length));
        // A reversed comparer makes MaxBy return the shortest word.
        Assert.Equal("a", Core.MaxBy(words, w => w.Length, Comparer<int>.Create((x, y) => y.CompareTo(x))));
    }

    [Fact]
    public void MaxByAndMinByRefuseAnEmptySequenceAndNullArguments()
    {
        Assert.Throws<InvalidOperationException>(() => Core.MaxBy(new int[0], x => x));
        Assert.Throws<InvalidOperationException>(() => Core.MinBy(new int[0], x => x));
        // Each null argument must name itself in ParamName: source, selector, comparer.
        Assert.Equal("source", Assert.Throws<ArgumentNullException>(() => Core.MaxBy(((int[])null), x => x)).ParamName);
        Assert.Equal("selector", Assert.Throws<ArgumentNullException>(() => Core.MinBy<int, int>(new[] { 1 }, null)).ParamName);
        Assert.Equal("comparer", Assert.Throws<ArgumentNullException>(() => Core.MaxBy(new[] { 1 }, x => x, null)).ParamName);
    }

    [Fact]
    public void ToUpperFirstLetterCapitalisesEachWordAndName()
    {
        Assert.Equal("Jean-Pierre Dupont", "jEAN-PIERRE DUPONT".ToUpperFirstLetter());
        // A letter after an apostrophe or hyphen starts a new capitalised part, as in O'Neal and
        // Jean-Pierre.
        Assert.Equal("O'Neal", "O'NEAL".ToUpperFirstLetter());
        Assert.Equal("D'Artagnan", "d'artagnan".ToUpperFirstLetter());
        // Empty input comes back empty rather than throwing.
        Assert.Equal("", "".ToUpperFirstLetter());
    }

    [Fact]
    public void CleanUpFoldsDoubledQuotesAndSpaces()
    {
        // Runs of quotes fold to one quote and runs of spaces to one space; null passes through as
        // null.
        Assert.Equal("l'ami de Bob", "l''''ami   de  Bob".CleanUp());
        Assert.Null(((string)null).CleanUp());
    }

    [Fact]
    public void HypothenuseAndAudioFades()
    {
        Assert.Equal(5f, Tools.Hypothenuse(3, -4), 3);
        var audio = new GameObject("sound").AddComponent<AudioSource>();
        audio.volume = 0.5f;
        // Time.deltaTime is set by hand so each fade call moves the volume by a known step.
        Time.deltaTime = 0.5f;
        audio.FadeIn(0.4f, 1);
        Assert.Equal(0.5f, audio.volume, 3); // not playing: no fade
        audio.Play();
        audio.FadeIn(0.4f, 1);
        // The asserted values match a step of speed × Time.deltaTime: 0.5 + 0.4 × 0.5 = 0.7.
        Assert.Equal(0.7f, audio.volume, 3);
        audio.FadeIn(0.4f, 0.6f);
        // With the volume already above the 0.6 given, FadeIn leaves it at 0.7.
        Assert.Equal(0.7f, audio.volume, 3);
        audio.FadeOut(1f);
        // 0.7 − 1 × 0.5 = 0.2, and the next call, given 0.2, leaves it there.
        Assert.Equal(0.2f, audio.volume, 3);
        audio.FadeOut(1f, 0.2f);
        Assert.Equal(0.2f, audio.volume, 3);
    }
}

public class ConnectorTests : Game
{
    [Fact]
    public void AddScoreThenGetScoresBestFirstAndAtMostCount()
    {
        foreach (var (name, value) in new[] { ("Ann", 10L), ("Bob", 30L), ("Cid", 20L) }) Assert.True(Connector.AddScore(name, value));
        // GetScores orders best first and stops at the count; with no argument all three come
        // back.
        Assert.Equal(new[] { "Bob:30", "Cid:20" }, Connector.GetScores(2).Select(s => $"{s.Name}:{s.Value}"));
        Assert.Equal(3, Connector.GetScores().Count());
    }

    [Fact]
    public void GetBestScoreOfANameOrNull()
    {
        Connector.AddScore("Ann", 10);
        Connector.AddScore("Ann", 40);
        Connector.AddScore("Bob", 90);
        Assert.Equal(40, Connector.GetBestScore("Ann").Value);
        // A name with no score gives null, not a zero score.
        Assert.Null(Connector.GetBestScore("Zoe"));
    }

    [Fact]
    public void AnUnreachableServerGivesTheFrenchErrorWithItsCause()
    {
        Connector.connexionString = $"Data Source=127.0.0.1,{ClosedPort()};Connect Timeout=3";
        // GetScores wraps the SqlException in a plain Exception whose message starts with the
        // French retrieval error; GetBestScore wraps one too.
        var read = Assert.Throws<Exception>(() => Connector.GetScores(5));
        Assert.StartsWith("Une erreur est survenue durant la récupération des scores.", read.Message);
        Assert.IsType<SqlException>(read.InnerException);
        Assert.IsType<SqlException>(Assert.Throws<Exception>(() => Connector.GetBestScore("Ann")).InnerException);
        // Saving uses its own French message, and the test requires only that some cause is kept.
        var save = Assert.Throws<Exception>(() => Connector.AddScore("Ann", 1));
        Assert.StartsWith("Une erreur est survenue durant la sauvegarde du score.", save.Message);
        Assert.NotNull(save.InnerException);
    }
}
