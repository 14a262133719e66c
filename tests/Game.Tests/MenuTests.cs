/*
 * Drives the start-screen menus through Play on a fresh phone: buying decor upgrades, the shop's
 * no-ads purchase, the sound switch, the rate-us window, the banner, the continue-delay cohort and
 * translated labels. Each test boots with Play.Boot, either on empty data or on values written by
 * Play.Saved, then clicks buttons by name and steps frames. Whether settings persist is checked by
 * Engine.Quit followed by Play.Boot(prefs), which reuses the same data path. These tests share
 * static state such as PlayerPrefs, VoodooSauce and Application.systemLanguage. Each test
 * therefore sets what it needs and restores anything global it changes.
 */
using System.Linq;
using TalroDor.Boing;
using TalroDor.Boing.Sounds;
using TalroDor.Menu;
using TalroDor.Shop;
using TalroDor.VSRATE;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void TheUpgradeButtonBuysTheNextDecorPieceWhileTheDiamondsLast()
    {
        // With 350 diamonds the first piece costs 100, leaving 250, and the next price shown is
        // 200.
        Play.Boot(Play.Saved(("DIAMOND", 350)));
        Play.Click("Upgrade");

        Assert.Equal("250", Play.Label("Diamonds"));
        Assert.Equal("200", Play.Label("UpgradePrice"));
        // Touches stay blocked while the camera flies to the new piece. After 1.1 s it sits at
        // that piece's cameraPositionZ. About 2.5 s later it is back at -13.22 and touches are
        // free again.
        Assert.True(Play.Game.BlockTouch);
        Play.Wait(1.1f);
        Assert.Equal(UpgradeManager.instance.lastActivated.GetComponent<DecorElementOrder>().cameraPositionZ, Camera.main.transform.position.z, 1);
        Play.Wait(2.5f);
        Assert.Equal(-13.22f, Camera.main.transform.position.z, 1);
        Assert.False(Play.Game.BlockTouch);
        Assert.Equal(1, PlayerPrefs.GetInt("UpgradeManager_level"));

        // The second piece costs 200, so 250 drops to 50 and the level becomes 2. The third piece
        // costs 300, as the sold-out test shows, so the click after the wait buys nothing and 50
        // remains.
        Play.Click("Upgrade");
        Play.Wait(4);
        Play.Click("Upgrade");
        Assert.Equal("50", Play.Label("Diamonds"));
        Assert.Equal(2, PlayerPrefs.GetInt("UpgradeManager_level"));

        // A run is played and declined so the scene reloads. The decor parent then holds two
        // children, one for each bought level.
        Play.Tap();
        Play.Wait(1);
        Play.FallOff();
        Play.Click("NoThanks");
        Play.Wait(3);
        Assert.Equal(2, UpgradeManager.instance.PREFAB_DECOR.transform.childCount);
    }

    [Fact]
    public void ABoughtPieceStandsInTheWorldOnTheStartScreen()
    {
        // At saved level 1, the only active decor child is the one named Tree, and the
        // start-screen camera field of view is 70.
        Play.Boot(Play.Saved(("UpgradeManager_level", 1)));

        Assert.Equal("Tree", UpgradeManager.instance.PREFAB_DECOR.transform.Cast<Transform>().Single(t => t.gameObject.activeInHierarchy).name);
        Assert.Equal(70, Camera.main.fieldOfView);
    }

    [Fact]
    public void TheUpgradeIsSoldOutOnceEveryPieceIsBought()
    {
        // At level 2 with 600 diamonds, one click buys the last piece for 300. After that the
        // price reads SOLD OUT, and a further click leaves the 300 untouched.
        Play.Boot(Play.Saved(("DIAMOND", 600), ("UpgradeManager_level", 2)));
        Play.Click("Upgrade");
        Play.Wait(4);

        Assert.Equal("SOLD OUT", Play.Label("UpgradePrice"));
        Play.Click("Upgrade");
        Assert.Equal("300", Play.Label("Diamonds"));
    }

    [Fact]
    public void TheShopHoldsTouchesAndSellsNoAdsOnlyWhenThePurchaseCompletes()
    {
        // While the shop is open, a tap must not start the run.
        Play.Boot();
        Play.Click("Shop");
        Assert.True(StoreManager.instance.IsOpen);
        Play.Tap();
        Assert.False(Play.Game.gameIsStarted);

        // Clicking buy and restore only begins the flow. The buttons stay and premium stays false
        // until VoodooSauce.CompletePurchase reports the purchase done.
        Play.Click("BuyNoAds");
        Play.Click("RestoreNoAds");
        Assert.True(Play.HasButton("BuyNoAds") && Play.HasButton("RestoreNoAds"));
        Assert.False(VoodooSauce.IsPremium());

        VoodooSauce.CompletePurchase();
        Assert.False(Play.HasButton("BuyNoAds") || Play.HasButton("RestoreNoAds"));
        Assert.True(VoodooSauce.IsPremium());

        // After the shop closes, the tap starts the run. Ending that run as premium shows no
        // interstitial and no banner.
        Play.Click("CloseShop");
        Play.Tap();
        Assert.True(Play.Game.gameIsStarted);
        Play.Wait(1);
        Play.FallOff();
        Play.Click("NoThanks");
        Play.Wait(3);
        Assert.Equal(0, VoodooSauce.interstitialsShown);
        Assert.False(VoodooSauce.bannerShown);
    }

    [Fact]
    public void TheSoundButtonTurnsTheGameSoundsOffAndOnAcrossRestarts()
    {
        var prefs = Play.Boot();
        var sound = SoundManager.instance;
        Play.Tap();
        // Steering runs until both the diamond and the perfect sounds have played. Falling off
        // then plays the bounce sound, and the game-over sound plays exactly once.
        Play.Until(() => sound.diamond.playCount > 0 && sound.perfectSprite.playCount > 0, steer: true);
        Play.FallOff();
        Assert.True(sound.playerBounce.playCount > 0);
        Assert.Equal(1, sound.gameOver.playCount);
        Play.Click("NoThanks");
        Play.Wait(3);

        // The toggle click itself plays one click sound before the state reads OFF.
        int clicks = sound.click.playCount;
        Play.Click("Sound");
        Assert.Equal(clicks + 1, sound.click.playCount);
        Assert.Equal("OFF", Play.Label("SoundState"));
        Engine.Quit();
        Play.Boot(prefs);
        // Boot creates a new SoundManager, so the reference is taken again and its play counts
        // start from zero. With sound saved as OFF, a whole run plays neither the bounce nor the
        // game-over sound.
        sound = SoundManager.instance;
        Assert.Equal("OFF", Play.Label("SoundState"));
        Play.Tap();
        Play.Wait(2, steer: true);
        Play.FallOff();
        Play.Click("NoThanks");
        Play.Wait(3);
        Assert.Equal(0, sound.playerBounce.playCount + sound.gameOver.playCount);

        // Switching back to ON makes the next run's bounces audible again.
        Play.Click("Sound");
        Assert.Equal("ON", Play.Label("SoundState"));
        Play.Tap();
        Play.Wait(2, steer: true);
        Assert.True(sound.playerBounce.playCount > 0);
    }

    [Fact]
    public void TheRateUsWindowOpensAfterTenPlaysUntilRatedOrRefusedForGood()
    {
        // A saved play count of 10 opens the rate-us window on boot, behind a fully opaque
        // curtain. Clicking Later fades the curtain to 0 within a second.
        var prefs = Play.Boot(Play.Saved(("rateus_playcount", 10)));
        Assert.True(RateUsManager.isShowing);
        Assert.Equal(1, CanvasMenuManager.instance.curtain.alpha);

        Play.Click("Later");
        Play.Wait(1);
        Assert.Equal(0, CanvasMenuManager.instance.curtain.alpha);

        // After one showing, a play count of 10 no longer opens it. A play count of 30 opens it
        // again: Play.Click finds the Never button with Single and would throw if the window were
        // absent.
        Play.Boot(Play.Saved(("rateus_playcount", 10), ("numberOfShowRateUs", 1)));
        Assert.False(RateUsManager.isShowing);

        Play.Boot(Play.Saved(("rateus_playcount", 30), ("numberOfShowRateUs", 1)));
        Play.Click("Never");
        // Never stores NEVER SHOW AGAIN as 1. With that value saved, even a play count of 30 keeps
        // the window closed.
        Assert.Equal(1, PlayerPrefs.GetInt("NEVER SHOW AGAIN"));
        Play.Boot(Play.Saved(("rateus_playcount", 30), ("numberOfShowRateUs", 1), ("NEVER SHOW AGAIN", 1)));
        Assert.False(RateUsManager.isShowing);
    }

    [Fact]
    public void TheBannerShowsOnceTheABTestingIsSetUpButNotForPremiumPlayersOrOldPhones()
    {
        Play.Boot();
        Assert.True(VoodooSauce.bannerShown);
        Assert.False(Debug.instance.CONTINUE_DELAY);

        // The premium setup runs before the scene's objects start, so the banner never appears.
        Play.Boot(setup: VoodooSauce.EnablePremium);
        Assert.False(VoodooSauce.bannerShown);

        // An Android SDK level of 22 suppresses the banner. The value is set back to 30 once that
        // boot is done, so only this boot sees the older version.
        AndroidJavaClass.statics["android.os.Build$VERSION.SDK_INT"] = 22;
        Play.Boot();
        AndroidJavaClass.statics["android.os.Build$VERSION.SDK_INT"] = 30;
        Assert.False(VoodooSauce.bannerShown);
    }

    [Fact]
    public void TheContinueDelayCohortHoldsTheDeclineBack()
    {
        // The cohort is set during setup, before objects start, so the Debug flag CONTINUE_DELAY
        // is on. After a fall only ContinueVideo shows at first, and NoThanks appears within the
        // next two seconds.
        Play.Boot(setup: () => VoodooSauce.playerCohort = "CONTINUE_DELAY");
        Assert.True(Debug.instance.CONTINUE_DELAY);
        Play.Tap();
        Play.Wait(1);
        Play.FallOff();

        Assert.True(Play.HasButton("ContinueVideo"));
        Assert.False(Play.HasButton("NoThanks"));
        Play.Wait(2);
        Assert.True(Play.HasButton("NoThanks"));
    }

    [Fact]
    public void LabelsShowTheTranslationForThePhonesLanguage()
    {
        // The language is set before booting and restored in finally, so later tests see English
        // even if an assertion fails.
        Application.systemLanguage = SystemLanguage.French;
        try
        {
            var prefs = Play.Boot();
            Assert.Equal("TOUCHE POUR JOUER", Play.Label("TapToPlay"));
            Play.Click("Shop");
            // On a first boot the no-ads label is empty and fills with the French text within six
            // seconds. After a restart on the same saved data it is filled as soon as the shop
            // opens.
            Assert.Equal("", Play.Label("NoAdsLabel"));
            Play.Wait(6);
            Assert.Equal("SANS PUB", Play.Label("NoAdsLabel"));
            Play.Click("CloseShop");
            Engine.Quit();

            Play.Boot(prefs);
            Play.Click("Shop");
            Assert.Equal("SANS PUB", Play.Label("NoAdsLabel"));
            Play.Click("CloseShop");
            Play.Click("Challenges");
            Play.Click("Challenge1");
            Play.Tap();
            // A challenge run is steered until the French success text shows, and its reward line
            // reads +20 DIAMANTS.
            Play.Until(() => Play.Label("ChallengeType") == "SUCCÈS!!", steer: true);
            Assert.Equal("+20 DIAMANTS", Play.Label("ChallengeTarget"));
        }
        finally
        {
            Application.systemLanguage = SystemLanguage.English;
        }
    }
}
