/*
 * Plays race mode and forced levels through Play. StartRace switches the start screen to a race,
 * taps to begin and, by default, disables each bot's Bot component so tests can place bots by hand
 * with Place. Outcomes come from the labels, GlobalVariable counters and saved values after the
 * end-of-race wait. The last test boots with FORCE_LEVELS set to check that the endless mode ends
 * at a flag and moves on to the next level.
 */
using System.Linq;
using TalroDor.Boing;
using TalroDor.Boing.Race;
using UnityEngine;
using Xunit;

public class RaceTests
{
    /// <summary>
    /// Only bots whose objects are active count, so the pool's inactive bots are ignored.
    /// </summary>
    static Bot[] Bots => PoolManager.instance.bots.Where(b => b.gameObject.activeSelf).ToArray();

    static Ranking Rank(Component racer) => racer.GetComponent<Ranking>();

    /// <summary>
    /// The half-second wait lets the race start screen settle before the tap. Bots are disabled
    /// after the tap, and only when holdBots is true.
    /// </summary>
    static void StartRace(bool holdBots = true)
    {
        Play.Boot();
        Play.Click("RaceMode");
        Play.Wait(.5f);
        Play.Tap();
        foreach (var bot in Bots) bot.enabled = !holdBots;
    }

    /// <summary>
    /// Keeps the bot's x, puts it at height 0 and moves it along the track to z.
    /// </summary>
    static void Place(Bot bot, float z) => bot.transform.position = new Vector3(bot.transform.position.x, 0, z);

    [Fact]
    public void TheRaceModeButtonSwitchesTheStartScreenToTheRaceAndBack()
    {
        Play.Boot();
        Play.Click("RaceMode");
        Play.Wait(.5f);

        Assert.Equal("RACE 1", Play.Label("NumRace"));
        Assert.Equal("3 players", Play.Label("NumberOfRacers"));
        Assert.True(RaceManager.instance.raceProgression.gameObject.activeInHierarchy);
        Assert.Equal(RaceManager.instance.numOfBotsToSpawn, Bots.Length);
        // The one platform showing a flag sits at GlobalVariable.distZEnd.
        Assert.Equal(GlobalVariable.distZEnd, Play.Platforms.Single(p => p.flag.activeSelf).transform.position.z);

        // A second click returns to the endless start screen, with no race label, no active bots
        // and LEVEL 1 shown.
        Play.Click("RaceMode");
        Assert.Null(Play.Label("NumRace"));
        Assert.Empty(Bots);
        Assert.Equal("LEVEL 1", Play.Label("Endless"));
    }

    [Fact]
    public void EveryRacerShowsItsRankByPosition()
    {
        StartRace();
        // Held bots are placed 30 ahead and 10 behind. The steered player between them is ranked
        // 2, so the texts read 1, 2, 3 and last_rank is 2.
        Place(Bots[0], 30);
        Place(Bots[1], -10);
        Play.Wait(1, steer: true);

        Assert.Equal(new[] { "1", "2", "3" }, new Component[] { Bots[0], Player.instance, Bots[1] }.Select(r => Rank(r).rankText.text));
        Assert.Equal(2, Rank(Player.instance).last_rank);
    }

    [Fact]
    public void ReachingTheFlagFirstWinsTheRace()
    {
        // With bots running and the player steered to the flag first, the diamonds are read before
        // the reward. Six seconds later the race level is 2 and exactly 20 more diamonds are
        // saved.
        StartRace(holdBots: false);
        Play.Until(() => Play.Label("NumRace") == "YOU WIN", steer: true);
        int diamonds = Play.Game.diamond;
        Play.Wait(6);

        Assert.Equal(2, GlobalVariable.RACE_LEVEL);
        Assert.Equal(diamonds + 20, Util.GetDiamond());
        Assert.Equal("RACE 2", Play.Label("NumRace"));
    }

    [Fact]
    public void ReachingTheFlagBehindABotLoses()
    {
        StartRace();
        // A held bot left 1 unit short of the flag is already ahead of the player at the flag. The
        // player therefore loses, and the race level stays 1.
        Place(Bots[0], GlobalVariable.distZEnd - 1);
        Play.Until(() => Play.Label("NumRace") == "YOU LOSE", steer: true);
        Play.Wait(4);

        Assert.Equal(1, GlobalVariable.RACE_LEVEL);
        Assert.Equal("RACE 1", Play.Label("NumRace"));
    }

    [Fact]
    public void ABotReachingTheFlagEndsTheRace()
    {
        StartRace(holdBots: false);
        // A running bot placed 1 unit before the flag reaches it within a second, which stops time
        // and records one race game over.
        Place(Bots[0], GlobalVariable.distZEnd - 1);
        Play.Until(() => Time.timeScale == 0, 1, steer: true);

        Assert.Equal(1, PlayerPrefs.GetFloat("GameOverRaceCount"));
        Play.Wait(4);
        Assert.Equal("RACE 1", Play.Label("NumRace"));
    }

    [Fact]
    public void ADeathInARaceEndsItWithoutTheOffer()
    {
        // A fall during a race gives no continue offer, and the start screen returns to RACE 1.
        StartRace();
        Play.Wait(1);
        Play.FallOff();

        Assert.False(Play.HasButton("ContinueVideo"));
        Play.Wait(3);
        Assert.Equal("RACE 1", Play.Label("NumRace"));
    }

    [Fact]
    public void ALevelEndsAtItsFlagAndTheNextStartShowsTheNextLevel()
    {
        Play.Boot(setup: () => Debug.instance.FORCE_LEVELS = true);
        // Platforms are 5 units apart, so the flag sits at the race-mode platform count times 5.
        Assert.Equal(GlobalVariable.GetNumberOfPlatformRaceMode() * 5f, Play.Platforms.Single(p => p.flag.activeSelf).transform.position.z);
        Play.Tap();
        Play.Until(() => Play.Label("Score") == "LEVEL 1 PASSED", steer: true);
        Play.Wait(6);

        Assert.Equal(2, GlobalVariable.ENDLESS_LEVEL);
        Assert.Equal("LEVEL 2", Play.Label("Endless"));
    }
}
