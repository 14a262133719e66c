using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeautifyEffect;
using TalroDor.Boing;
using TalroDor.Shop;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class RunTests
{
    /// <summary>
    /// Reads the ball's sideways position, which swipes and Steer change.
    /// </summary>
    static float BallX => Play.Game.playerParent.position.x;

    /// <summary>
    /// Plays the core run, swipe control, pickups, fever mode, the continue offer and the way a run
    /// ends, all through Play with Steer keeping the ball on the platforms. Most tests start a run
    /// with Tap, then use Until on a visible or GlobalVariable condition before asserting. Falls
    /// come from FallOff, which swipes far left and waits for time to stop. Restarts check
    /// persistence by reusing the data path returned by Boot. The static onAddPoint listener is
    /// removed after use so it does not record points in later tests.
    /// </summary>
    [Fact]
    public void ATapStartsARunThatGoesOnWhileTheBallLandsOnThePlatforms()
    {
        Play.Boot();
        var decor = UpgradeManager.instance.PREFAB_DECOR.transform;
        Play.Tap();
        Play.Wait(25, steer: true);

        var ball = Play.Game.playerParent.position;
        Assert.False(Play.HasButton("ContinueVideo"));
        // Each platform is 5 units on, so ball.z / 5 counts those passed. The score may be one
        // less, or up to twice as many when perfects add more than 1 point. For ball z = 300 it
        // must lie within 59 to 120.
        Assert.InRange(int.Parse(Play.Label("Score")), (int)(ball.z / 5) - 1, 2 * (int)(ball.z / 5));
        Assert.True(GlobalVariable.currentSpeedBounceInSeconds < .4f);
        // The camera trails the ball by 13.22 units, and the decor has moved away from the origin.
        Assert.Equal(ball.z - 13.22f, Camera.main.transform.position.z, 1);
        Assert.NotEqual(Vector3.zero, decor.position);
        var ahead = GlobalVariable.listPlatform.Select(p => p.transform.position.z).ToArray();
        // Queued platforms are 5 apart and reach more than 80 units past the ball, while the pool
        // stays between 20 and 30 platforms.
        Assert.All(ahead.Zip(ahead.Skip(1)), pair => Assert.Equal(5f, pair.Second - pair.First));
        Assert.True(ahead.Last() > ball.z + 80);
        Assert.InRange(PoolManager.instance.platforms.Count, 20, 30);
    }

    [Fact]
    public void SwipesSteerTheBallOnlyDuringTheRunWithNoScreenOpen()
    {
        Play.Boot();
        // Swipes before the tap, and while the store is open, leave the ball at x = 0. Once the
        // store closes, a 60-pixel swipe moves it more than half a unit each way.
        Play.Swipe(-200);
        Assert.Equal(0f, BallX);

        Play.Tap();
        Play.Wait(.2f);
        StoreManager.instance.Open();
        Play.Swipe(-200);
        Assert.Equal(0f, BallX);
        StoreManager.instance.Close();

        Play.Swipe(-60);
        float left = BallX;
        Assert.True(left < -.5f);
        Play.Swipe(60);
        Assert.True(BallX > left + .5f);
    }

    [Fact]
    public void ADiamondIsAddedToTheDiamondsShownAndKeptAfterARestart()
    {
        var prefs = Play.Boot();
        Play.Tap();
        Play.Until(() => Play.Label("Diamonds") == "1", steer: true);
        // The diamond is saved, so a restart on the same data still shows 1.
        Engine.Quit();

        Play.Boot(prefs);
        Assert.Equal("1", Play.Label("Diamonds"));
    }

    [Fact]
    public void ThePerfectTargetCountsAPerfectWithItsEffect()
    {
        var points = new List<int>();
        UnityAction<int> record = points.Add;
        // The listener is attached before Boot so it records points from the first run.
        ListenerManager.onAddPoint.AddListener(record);
        Play.Boot();
        Play.Tap();
        Platform hit = null;
        // The run stops at the first platform whose perfect effect shows; its perfect sprite is
        // hidden by then. The last point added is 1 plus the combo, which is more than 1.
        Play.Until(() => (hit = Play.Platforms.FirstOrDefault(p => p.spritePerfectEffect.activeSelf)) != null, steer: true);
        ListenerManager.onAddPoint.RemoveListener(record);

        Assert.False(hit.spritePerfect.gameObject.activeSelf);
        Assert.Equal(1 + GlobalVariable.perfectCombo, points.Last());
        Assert.True(points.Last() > 1);
    }

    [Fact]
    public void TheScalePickupWidensTheComingPlatforms()
    {
        Play.Boot();
        Play.Tap();
        Play.Until(() => Play.Platforms.Any(p => p.cube.localScale.x > p.defaultScale.x), steer: true);

        // Half a second after the first widened platform appears, exactly five platforms are at
        // 1.5 times their default width.
        Play.Wait(.5f);
        Assert.Equal(5, Play.Platforms.Count(p => p.cube.localScale.x == p.defaultScale.x * 1.5f));
    }

    [Fact]
    public void ABonusStartsFeverModeUntilBonusManagerEndsIt()
    {
        Play.Boot();
        var effect = Camera.main.GetComponent<Beautify>();
        Play.Tap();
        Play.Until(() => GlobalVariable.isFeverMode, steer: true);
        // The camera's Beautify effect is on only while fever mode lasts, and fever ends within
        // six seconds.
        Assert.True(effect.enabled);

        Play.Until(() => !GlobalVariable.isFeverMode, 6, steer: true);
        Assert.False(effect.enabled);
    }

    [Fact]
    public void MissingThePlatformsOffersAContinueThatLinesUpTheNextPlatforms()
    {
        Play.Boot();
        Play.Tap();
        Play.Wait(1);
        Play.FallOff();
        Assert.True(Play.HasButton("ContinueVideo"));

        // After the continue, the first 11 queued platforms line up in x at equal steps, computed
        // as (last − first) / 10. Time stays paused until the tap.
        Play.Click("ContinueVideo");
        Play.Wait(2.5f);
        Assert.Equal("TAP TO CONTINUE", Play.Label("Tuto"));
        var line = GlobalVariable.listPlatform.Take(11).Select(p => p.transform.position.x).ToArray();
        Assert.All(line.Zip(line.Skip(1)), pair => Assert.Equal((line[10] - line[0]) / 10, pair.Second - pair.First, 2));
        Assert.Equal(0, Time.timeScale);

        // The tap resumes the run. Within four seconds the prompt is gone and the ball has moved
        // more than 20 units on.
        Play.Tap();
        float z = Play.Game.playerParent.position.z;
        Play.Wait(4, steer: true);
        Assert.Null(Play.Label("Tuto"));
        Assert.True(Play.Game.playerParent.position.z > z + 20);
    }

    [Fact]
    public void DecliningTheOfferEndsTheRunAndReloadsAFreshStartScreen()
    {
        var prefs = Play.Boot();
        Play.Tap();
        Play.Until(() => Play.Label("Diamonds") == "1", steer: true);
        Play.FallOff();
        // The score and play count are read at the fall so they can be compared after the reload.
        int score = int.Parse(Play.Label("Score")), plays = PlayerPrefs.GetInt("rateus_playcount");

        Play.Click("NoThanks");
        // Shortly after NoThanks the ball has dropped below -1. Three seconds later one
        // interstitial has shown and a fresh start screen keeps the diamond. LAST_SCORE and the
        // raised play count are also saved, and the DIAMOND key is written to the prefs file.
        Play.Wait(.3f);
        Assert.True(Play.Game.playerParent.position.y < -1);
        Play.Wait(3);

        Assert.Equal(1, VoodooSauce.interstitialsShown);
        Assert.Equal("TAP TO PLAY", Play.Label("TapToPlay"));
        Assert.Null(Play.Label("Score"));
        Assert.Equal("1", Play.Label("Diamonds"));
        Assert.Equal(score, PlayerPrefs.GetInt("LAST_SCORE"));
        Assert.Equal(plays + 1, PlayerPrefs.GetInt("rateus_playcount"));
        Assert.Contains("DIAMOND", File.ReadAllText(Path.Combine(prefs, "PlayerPrefs.txt")));
    }

    [Fact]
    public void ASecondDeathEndsTheRunWithoutAnotherOffer()
    {
        Play.Boot();
        Play.Tap();
        Play.Wait(1);
        Play.FallOff();
        Play.Click("ContinueVideo");
        Play.Wait(2.5f);
        Play.Tap();
        Play.Wait(1, steer: true);

        // After one continue, a second fall ends the run with no new offer.
        Play.FallOff();
        Assert.False(Play.HasButton("ContinueVideo"));
        Play.Wait(3);
        Assert.Equal("TAP TO PLAY", Play.Label("TapToPlay"));
    }

    [Fact]
    public void LandingOnASpikeEndsTheBounce()
    {
        Play.Boot();
        Play.Tap();
        // The run goes on until the head of the platform queue carries an active spike, and the
        // ball is steered to within 5 units of it. Then every frame the ball is held over the
        // spike until time stops, or for at most two seconds.
        Play.Until(() => GlobalVariable.listPlatform.Peek().spike.gameObject.activeSelf, steer: true);
        var spike = GlobalVariable.listPlatform.Peek().spike;
        Play.Until(() => Play.Game.playerParent.position.z > spike.transform.position.z - 5, steer: true);
        Play.Until(() =>
        {
            var ball = Play.Game.playerParent.position;
            Play.Game.playerParent.position = new Vector3(spike.transform.position.x, ball.y, ball.z);
            return Time.timeScale == 0;
        }, 2);

        // The hit disables the spike's collider, and the continue offer follows.
        Assert.False(spike.m_collider.enabled);
        Play.Wait(.5f);
        Assert.True(Play.HasButton("ContinueVideo"));
    }

    [Fact]
    public void ADeathInFeverModeContinuesWithoutTheOffer()
    {
        Play.Boot();
        Play.Tap();
        Play.Until(() => GlobalVariable.isFeverMode, steer: true);
        // A fall in fever mode ends fever and gives a tap-to-continue prompt with no offer. The
        // tap sets timeScale back to 1.
        Play.FallOff();

        Assert.False(Play.HasButton("ContinueVideo"));
        Assert.False(GlobalVariable.isFeverMode);
        Assert.Equal("TAP TO CONTINUE", Play.Label("Tuto"));
        Play.Tap();
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void WithTheGameOverMenuTheRestartButtonReloads()
    {
        // The flag set in setup makes a Restart button appear after declining. Clicking it reloads
        // the start screen without that button.
        Play.Boot(setup: () => Debug.instance.FORCE_ACTIVATE_GAME_OVER_MENU = true);
        Play.Tap();
        Play.Wait(1);
        Play.FallOff();
        Play.Click("NoThanks");
        Play.Wait(3);

        Assert.True(Play.HasButton("Restart"));
        Play.Click("Restart");
        Play.Wait(3);
        Assert.Equal("TAP TO PLAY", Play.Label("TapToPlay"));
        Assert.False(Play.HasButton("Restart"));
    }
}
