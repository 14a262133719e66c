/*
 * Drives the booted game through the Play helpers (clicks, taps, swipes, waits) and checks
 * challenge mode. Picking a level from the challenge list sets the camera, the time scale and the
 * HUD labels, and shows perfect targets on the track. Steering is blocked while the list is open.
 * A solved challenge pays once. A death ends the challenge without the continue offer.
 */
using System.Linq;
using TalroDor.Boing;
using TalroDor.Boing.Challenges;
using TalroDor.Boing.Race;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
    /// <summary>
    /// The list closes when a level is picked, so a later pick must reopen it before clicking the
    /// level.
    /// </summary>
    static void Pick(string level)
    {
        Play.Click("Challenges");
        Play.Click(level);
    }

    [Fact]
    public void PickingAChallengeSetsItsCameraSpeedAndHud()
    {
        Play.Boot();
        Play.Click("Challenges");
        Assert.True(Challenge.instance.IsOpen);
        Play.Click("Challenge3");

        Assert.False(Challenge.instance.IsOpen);
        Assert.True(Camera.main.orthographic);
        // Challenge3 runs at half speed, and Challenge4 further down runs at 1.5.
        Assert.Equal(.5f, Time.timeScale);
        Assert.Equal("PERFECTS", Play.Label("ChallengeType"));
        Assert.Equal("3", Play.Label("ChallengeTarget"));
        Assert.Equal("0 / 3", Play.Label("ChallengeProgress"));
        Assert.Equal(1, Challenge.instance.canvasGroup.alpha);
        Assert.False(RaceManager.instance.gameObject.activeSelf);

        Pick("Challenge2");
        Assert.False(Camera.main.orthographic);
        // The precision argument rounds both values to one decimal place, so the camera must be
        // turned about 180 degrees to face back along the track.
        Assert.Equal(180f, Camera.main.transform.eulerAngles.y, 1);
        Assert.Equal(1, Time.timeScale);

        Pick("Challenge4");
        Assert.Equal(24f, Camera.main.transform.eulerAngles.x, 1);
        Assert.Equal(1.5f, Time.timeScale);
    }

    [Fact]
    public void APickedChallengeShowsAPerfectTargetAmongItsFirstPlatforms()
    {
        Play.Boot();
        Pick("Challenge3");

        // Sorting by z keeps the ten platforms nearest the start of the track, and at least one of
        // them must show its perfect sprite.
        Assert.Contains(Play.Platforms.OrderBy(p => p.transform.position.z).Take(10), p => p.spritePerfect.gameObject.activeSelf);
    }

    [Fact]
    public void SteeringIsIgnoredWhileTheChallengeListIsOpen()
    {
        Play.Boot();
        Play.Tap();
        Play.Wait(.2f);
        Challenge.instance.Open();
        // A swipe that would move the ball sideways must leave the player at x = 0 while the list
        // is open.
        Play.Swipe(-200);
        Assert.Equal(0f, Play.Game.playerParent.position.x);
    }

    [Fact]
    public void ReachingTheTargetPaysTwentyDiamondsOnlyTheFirstTime()
    {
        Play.Boot();
        // The first round solves the challenge and sets CHALLENGE_SOLVED_0. The second round plays
        // it again with the flag already set, so it must pay nothing and show an empty reward
        // line.
        for (int round = 0; round < 2; round++)
        {
            Pick("Challenge1");
            Play.Tap();
            Play.Until(() => Play.Label("ChallengeType") == "SUCCESS!!", steer: true);
            // The count is read as soon as SUCCESS!! shows and does not yet hold the reward. The
            // six-second wait lets the payout and the return to the menu land, so round one
            // expects that count plus 20.
            int diamonds = Play.Game.diamond;
            Assert.Equal(round == 0 ? "+20 DIAMONDS" : "", Play.Label("ChallengeTarget"));
            Play.Wait(6);

            Assert.Equal(diamonds + (round == 0 ? 20 : 0), Util.GetDiamond());
            Assert.Equal(1, PlayerPrefs.GetInt("CHALLENGE_SOLVED_0"));
            Assert.True(Challenge.instance.currentChallengeLevel.isNull());
            Assert.Equal("TAP TO PLAY", Play.Label("TapToPlay"));
        }
    }

    [Fact]
    public void DyingInAChallengeEndsItWithoutTheOffer()
    {
        Play.Boot();
        Pick("Challenge1");
        Play.Tap();
        Play.Wait(1);
        Play.FallOff();

        // No ContinueVideo button means the continue offer was skipped for a death inside a
        // challenge.
        Assert.False(Play.HasButton("ContinueVideo"));
        Play.Wait(3);
        Assert.True(Challenge.instance.currentChallengeLevel.isNull());
        // After the challenge ends, the time scale it changed is back at 1.
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("TAP TO PLAY", Play.Label("TapToPlay"));
    }
}
