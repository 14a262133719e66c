/*
 * Checks single pieces of the game against the stubs. Pooled effects are hidden and emptied after
 * the game-over curtain, and the menu animations swing and pulse. The scene-loaded reset clears
 * labels, SphereExplosion throws its pieces, and a saved date reads back. AAUtils tunes frame rate
 * and screen by Android SDK level, and bots get skins from the skin list. The AAUtils test changes
 * the shared SDK value in AndroidJavaClass.statics and restores it in a finally block, so tests
 * that run later still see API 30.
 */
using System;
using System.Linq;
using TalroDor.Boing;
using TalroDor.Boing.Race;
using TalroDor.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests
{
    [Fact]
    public void PooledEffectsHideAndClearWhenTheCurtainHasFadedIn()
    {
        Play.Boot();
        var pool = PoolManager.instance;
        var particles = new[] { pool.GetDiamondParticle(), pool.explosionParticles[0], pool.explosionConfettis[0] };
        var score = pool.GetScoreText();
        // Each effect is switched on first, so that being hidden afterwards proves the curtain
        // handler turned it off.
        foreach (var effect in particles.Select(p => p.gameObject).Append(score.gameObject)) effect.SetActive(true);
        Assert.False(score.enableCulling);

        CanvasMenuManager.instance.OnGameOver();
        // Six tenths of a second is long enough for the curtain to fade in after OnGameOver.
        Play.Wait(.6f);

        // A particle system passes only if it is both inactive and holds no live particles.
        Assert.All(particles, p => Assert.False(p.gameObject.activeSelf || p.particleCount > 0));
        Assert.False(score.gameObject.activeSelf);
    }

    [Fact]
    public void TheSceneTurnsItsObjectsAndMaskOnAndAnimatesItsMenu()
    {
        Play.Boot();
        Assert.True(GameObject.Find("HUD").activeSelf);
        var tapToPlay = GameObject.Find("TapToPlay").transform;
        var angles = Enumerable.Range(0, 70).Select(i =>
        {
            // Samples the label's tilt once a frame for 70 frames, which covers at least one full
            // swing.
            Play.Wait(Play.Frame);
            // Maps the 0 to 360 angle into -180 to 180 so a left tilt reads negative, for example
            // 354 gives (534 % 360) - 180 = -6.
            return (tapToPlay.eulerAngles.z + 180) % 360 - 180;
        }).ToArray();
        // Precision 0 rounds to whole degrees, so the swing must peak at about +6 and -6.
        Assert.Equal(6f, angles.Max(), 0);
        Assert.Equal(-6f, angles.Min(), 0);

        Play.Click("Challenges");
        Assert.True(GameObject.Find("ChallengeList").GetComponent<Mask>().enabled);
        Play.Click("CloseChallenges");

        Play.Click("Shop");
        var gift = GameObject.Find("BuyNoAds").transform;
        Play.Wait(.15f);
        // Shortly after the shop opens, the gift icon is mid-pulse, a little above its rest scale.
        Assert.InRange(gift.localScale.x, 1.01f, 1.2f);
        Play.Click("CloseShop");
        // Closing the shop must put the pulsing icon straight back to scale 1.
        Assert.Equal(1f, gift.localScale.x);
    }

    [Fact]
    public void ResetTextWhenSceneLoadedEmptiesItsLabel()
    {
        Play.Boot();
        var label = GameObject.Find("ChallengeProgress").GetComponent<TextMeshProUGUI>();
        label.SetText("3 / 10");
        // Raises the listener directly, without loading a scene, so only the label reset runs.
        ListenerManager.onSceneLoaded.Invoke();
        Assert.Equal("", label.text);
    }

    [Fact]
    public void SphereExplosionBurstsItsChildrenUpAndBackInBrightColours()
    {
        var sphere = new GameObject("Explosion");
        // The parent starts inactive so its pieces can be attached before SphereExplosion reacts
        // to being switched on.
        sphere.SetActive(false);
        var explosion = sphere.AddComponent<SphereExplosion>();
        var pieces = Enumerable.Range(0, 3).Select(i => new GameObject("Piece", typeof(Rigidbody), typeof(MeshRenderer), typeof(TrailRenderer))).ToArray();
        foreach (var piece in pieces)
        {
            // With worldPositionStays false the pieces keep their local values, and each is then
            // moved off centre so the test can see the explosion pull it back to zero.
            piece.transform.SetParent(sphere.transform, false);
            piece.transform.localPosition = Vector3.one;
        }
        sphere.SetActive(true);

        Assert.All(pieces, p =>
        {
            var v = p.GetComponent<Rigidbody>().velocity;
            // Each piece must be thrown upward and backward along z.
            Assert.True(v.y > 0 && v.z < 0);
            Assert.Equal(Vector3.zero, p.transform.localPosition);
            var colour = p.GetComponent<MeshRenderer>().material.GetColor("_TintColor");
            Assert.Equal(colour, p.GetComponent<TrailRenderer>().material.GetColor("_TintColor"));
            // The brightest channel must be exactly 1 to three decimal places, so the tint is a
            // full-brightness colour.
            Assert.Equal(1f, Math.Max(colour.r, Math.Max(colour.g, colour.b)), 3);
        });
        // The object was built outside any scene, so the test destroys it itself at the end.
        UnityEngine.Object.Destroy(sphere);
    }

    [Fact]
    public void ASavedDateReadsBackAndNoneReadsNow()
    {
        Play.Saved();
        // With no saved date, the read falls back to the current time, checked within a one-second
        // window either side.
        Assert.InRange(DateTimeExtension.GetSavedDate(), DateTime.Now.AddSeconds(-1), DateTime.Now.AddSeconds(1));
        var date = new DateTime(2026, 3, 14, 15, 9, 26);
        // The date has whole seconds, so the round trip through storage must return it exactly.
        date.SaveDate();
        Assert.Equal(date, DateTimeExtension.GetSavedDate());
    }

    [Fact]
    public void AAUtilsDrawsFromAPoolWeightedToHighNumbersAndFollowsThePhonesAge()
    {
        AAUtils.InitFrameRate();
        AAUtils.InitFrameRate();
        Assert.Equal(2950, AAUtils.listIntForRandom100.Count);
        Assert.All(Enumerable.Range(0, 100).Select(i => AAUtils.GetRandom100()), n => Assert.InRange(n, 10, 100));
        Assert.Equal(60, Application.targetFrameRate);
        Assert.False(AAUtils.isOldDevice());
        AAUtils.SetQualityScreen();
        // On an API 30 phone the screen drops from 1080 to 756 wide, which is 70 percent.
        Assert.Equal(756, Screen.width);

        // SDK 22 makes the phone count as old.
        AndroidJavaClass.statics["android.os.Build$VERSION.SDK_INT"] = 22;
        try
        {
            AAUtils.SetFrameRate();
            AAUtils.SetQualityScreen();
            Assert.Equal(40, Application.targetFrameRate);
            Assert.Equal(1f, Time.fixedDeltaTime);
            // An old phone gets the full 1080 width back even though the earlier call had shrunk
            // it to 756.
            Assert.Equal(1080, Screen.width);
            Assert.True(AAUtils.isOldDevice());
        }
        finally
        {
            AndroidJavaClass.statics["android.os.Build$VERSION.SDK_INT"] = 30;
            // Running SetFrameRate again after the restore puts the frame settings back for later
            // tests.
            AAUtils.SetFrameRate();
        }
    }

    [Fact]
    public void BotsWearTheSkinsGetAllSkinNameFinds()
    {
        Play.Boot();
        var race = RaceManager.instance;
        // Clearing the list forces GetAllSkinName to build it again from the character resources.
        race.allSkins = null;
        race.GetAllSkinName();
        Assert.Equal(new[] { "_Characters/Ball_Blue", "_Characters/Ball_Green", "_Characters/Ball_Red", "_Characters/Ball_Yellow" }, race.allSkins);

        string next = race.allSkins[0];
        Play.Click("RaceMode");
        Play.Wait(.5f);
        var bot = PoolManager.instance.bots.First();
        // The first bot wears the first skin, named without its "_Characters/" folder plus the
        // clone suffix, for example "Ball_Blue(Clone)", and the skin is parented under the bot.
        Assert.Equal(next.Substring("_Characters/".Length) + "(Clone)", bot.skin.name);
        Assert.Equal(bot.transform, bot.skin.transform.parent);
    }
}
