/*
 * Start registers one builder method for each scene path with SceneManager, then loads the loader
 * scene. When a scene loads, its builder creates the GameObjects and fills the component fields
 * that the game's code reads. The helpers at the end do the repeated work: creating and parenting
 * objects, turning them off to act as templates, making UI text and buttons, and setting private
 * fields. Anything that Challenge, the menus or Program look up by name or by type has to be made
 * here with that exact name and type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BeautifyEffect;
using TalroDor.Boing;
using TalroDor.Boing.Bonus;
using TalroDor.Boing.Challenges;
using TalroDor.Boing.Race;
using TalroDor.Boing.Sounds;
using TalroDor.Continue;
using TalroDor.Menu;
using TalroDor.Shop;
using TalroDor.VSRATE;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The game's scenes, laid out as the editor saves them: the loader, the first scene, and the game scene
/// it loads from the scene bundle. Prefabs are inactive templates.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Both scenes are registered before any load, because the loader scene's Start goes on to load
    /// the game scene. The name Loader matches the file name of the first path.
    /// </summary>
    public static void Start()
    {
        SceneManager.AddScene("Assets/Scenes/Loader.unity", Loader);
        SceneManager.AddScene("Assets/Scenes/Boing.unity", Boing);
        SceneManager.LoadSceneAsync("Loader", LoadSceneMode.Single);
    }

    /// <summary>
    /// The loader scene holds the Loader component and the SoundManager, which gets one AudioSource
    /// for each of its seven sound fields, all on the same object.
    /// </summary>
    static void Loader()
    {
        Make("Loader", null, typeof(Loader));
        var sound = Make("SoundManager", null).AddComponent<SoundManager>();
        sound.playerBounce = sound.gameObject.AddComponent<AudioSource>();
        sound.click = sound.gameObject.AddComponent<AudioSource>();
        sound.diamond = sound.gameObject.AddComponent<AudioSource>();
        sound.gameOver = sound.gameObject.AddComponent<AudioSource>();
        sound.perfectScale = sound.gameObject.AddComponent<AudioSource>();
        sound.perfectSprite = sound.gameObject.AddComponent<AudioSource>();
        sound.knotWheelOfFortune = sound.gameObject.AddComponent<AudioSource>();
    }

    static void Boing()
    {
        // ListenerManager is made here, so loading this scene a second time makes a copy that its
        // Awake destroys.
        Make("ListenerManager", null, typeof(ListenerManager));
        Make("Debug", null, typeof(Debug));
        Make("Localization", null, typeof(AALocalizationManager));

        // The sphere is made at the scene root, not under the player, so it moves on its own.
        // Program prints its position as the ball, and the character mesh rides on it as its
        // child.
        var player = Make("Player", null).AddComponent<Player>();
        player.playerShadow = Make("Shadow", player.transform, typeof(SpriteRenderer)).transform;
        // The shadow is 0.08 of the player's scale on every axis.
        player.playerShadow.localScale = Vector3.one * .08f;
        player.speedUpParticle = Inactive(Make("SpeedUpParticle", player.transform, typeof(ParticleSystem)));
        // Ranking goes on the player itself, with a world-space TextMeshPro child as its rank
        // text; BotPrefab does the same for bots.
        player.gameObject.AddComponent<Ranking>().rankText = Make("PlayerRank", player.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
        player.playerSphere = Make("Sphere", null, typeof(MeshRenderer)).transform;
        player.characterTransform = Make("Character", player.playerSphere, typeof(MeshRenderer)).transform;

        // The camera follows the player's root transform, not the sphere.
        var camera = Make("Main Camera", null, typeof(Camera)).AddComponent<SmoothCamera2D>();
        camera.target = player.transform;
        camera.feverEffects = new MonoBehaviour[] { camera.gameObject.AddComponent<Beautify>() };

        var pool = Make("PoolManager", null).AddComponent<PoolManager>();
        var diamond = Effect<PoolManagerElementDiamondParticle>("DiamondParticle", pool.transform);
        // The chained assignment hands one ParticleSystem to both the pool and the element.
        pool.diamondParticle = diamond.particle = diamond.GetComponent<ParticleSystem>();
        // The score text element is an inactive world-space TextMeshPro under the pool, and its
        // text component is shared by pool and element in the same way.
        var scoreText = Inactive(Make("ScoreText", pool.transform, typeof(TextMeshPro))).AddComponent<PoolManagerElementTextMeshProScore>();
        scoreText.textMeshPro = pool.scoreText = scoreText.GetComponent<TextMeshPro>();
        // Two explosion elements and two confetti elements are made, each added to its own pool
        // list.
        for (int i = 0; i < 2; i++)
        {
            var explosion = Effect<PoolManagerElementExplosionParticle>("ExplosionParticle", pool.transform);
            pool.explosionParticles.Add(explosion.particle = explosion.GetComponent<ParticleSystem>());
            var confetti = Effect<PoolManagerElementExplosionConfetti>("ExplosionConfetti", pool.transform);
            pool.explosionConfettis.Add(confetti.particle = confetti.GetComponent<ParticleSystem>());
        }

        var upgrade = Make("UpgradeManager", null).AddComponent<UpgradeManager>();
        // The decor prefab stays active, unlike the three upgradables below, which start inactive
        // at z 30, 50 and 70 on alternating sides at x -8 and 8.
        upgrade.PREFAB_DECOR = Make("Decor", upgrade.transform);
        upgrade.UPGRADABLES = new List<GameObject>
        {
            Decor("Tree", upgrade.transform, new Vector3(-8, 0, 30)),
            Decor("House", upgrade.transform, new Vector3(8, 0, 50)),
            Decor("Castle", upgrade.transform, new Vector3(-8, 0, 70))
        };

        Canvas();
        Make("BonusManager", null, typeof(BonusManager));
        var gameManager = Make("GameManager", null).AddComponent<GameManager>();
        // One object carries both SDK components and is handed to the GameManager as a GameObject.
        gameManager.m_VoodooSauce = Make("VoodooSauce", null, typeof(VoodooSauceABTesting), typeof(ShowBanner));
        gameManager.platformPrefab = PlatformPrefab();
        gameManager.botPrefab = BotPrefab();
        // These are plain materials with only a colour set: light blue for platforms and yellow
        // for the jump effect.
        gameManager.plateformMaterial = new Material { color = new Color(.3f, .7f, 1f) };
        gameManager.jumpEffectMaterial = new Material { color = new Color(1f, .9f, .3f) };
        gameManager.BlockTouch = false;
        gameManager.formulaHelper = gameManager.gameObject.AddComponent<FormulaHelper>();
    }

    static void Canvas()
    {
        // Every canvas manager sits on the canvas object itself, and each screen below is a child
        // whose fields those managers receive.
        var canvas = Make("Canvas", null, typeof(RectTransform)).transform;
        var menu = canvas.gameObject.AddComponent<CanvasMenuManager>();
        var challenge = canvas.gameObject.AddComponent<Challenge>();
        var store = canvas.gameObject.AddComponent<StoreManager>();
        var continueManager = canvas.gameObject.AddComponent<ContinueManager>();
        var rateUs = canvas.gameObject.AddComponent<RateUsManager>();

        menu.curtain = Make("Curtain", canvas, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();

        // The HUD starts inactive and goes into the Activator's list on the canvas.
        var hud = Inactive(Make("HUD", canvas, typeof(RectTransform))).transform;
        canvas.gameObject.AddComponent<Activator>().list = new List<GameObject> { hud.gameObject };
        menu.pointText = Label("Score", hud, "0");
        menu.diamondText = Label("Diamonds", hud, "0");
        menu.challengeType = Label("ChallengeType", hud, "");
        menu.challengeTarget = Label("ChallengeTarget", hud, "");
        menu.tutoAtStart = Inactive(Label("Tuto", hud, "TAP TO CONTINUE").gameObject);

        menu.startMenu = (RectTransform)Make("StartMenu", canvas, typeof(RectTransform)).transform;
        var tapToPlay = Label("TapToPlay", menu.startMenu, "TAP TO PLAY");
        tapToPlay.gameObject.AddComponent<TranslateTmpro>().textToTranslate = "TAP TO PLAY";
        tapToPlay.gameObject.AddComponent<RotateAnimUI>().tmPro = tapToPlay;
        // Each click first raises ListenerManager.onClick and then calls the menu handler given
        // here.
        Button("RaceMode", menu.startMenu, menu.OnClickRaceMode);
        Button("Challenges", menu.startMenu, menu.OnClickChallenges);
        Button("Shop", menu.startMenu, menu.OnClickShop);
        // The upgrade and sound labels are children of their buttons, so they are active only when
        // the buttons are.
        menu.upgradeText = Label("UpgradePrice", Button("Upgrade", menu.startMenu, menu.OnClickUpgrade).transform, "");
        menu.soundText = Label("SoundState", Button("Sound", menu.startMenu, menu.OnClickSound).transform, "");

        var race = Make("RaceScreen", canvas, typeof(RectTransform), typeof(CanvasGroup)).AddComponent<RaceManager>();
        race.canvasGroup = race.GetComponent<CanvasGroup>();
        race.textMeshProUGUINumRace = Label("NumRace", race.transform, "");
        race.textMeshProUGUINumberOfRacers = Label("NumberOfRacers", race.transform, "");
        race.textMeshProUGUIENDLESS = Label("Endless", race.transform, "");
        race.textMeshInGame = Label("InGame", race.transform, "");
        race.progressionRace = Make("Progression", race.transform, typeof(RectTransform)).AddComponent<ProgressionRace>();
        race.progressionRace.fill = Make("Fill", race.progressionRace.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        race.raceProgression = (RectTransform)race.progressionRace.transform;
        race.GetAllSkinName();

        challenge.canvasGroup = Make("ChallengeHUD", canvas, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        // Alpha 0 hides the challenge HUD and its progress label from Program's Shown check until
        // Challenge.Select sets it to 1.
        challenge.canvasGroup.alpha = 0;
        challenge.progressText = Label("ChallengeProgress", challenge.canvasGroup.transform, "");
        challenge.progressText.gameObject.AddComponent<ResetTextWhenSceneLoaded>();
        // Challenge.IsOpen reads this object's activeSelf, and Open and Close only toggle it; the
        // Mask is kept disabled.
        challenge.list = Inactive(Make("ChallengeList", canvas, typeof(RectTransform), typeof(Mask), typeof(ActivateMask)));
        challenge.list.GetComponent<Mask>().enabled = false;
        Button("CloseChallenges", challenge.list.transform, challenge.Close);
        // This is an inactive template. Challenge.Awake clones it once per table row under
        // ChallengeList, activates each clone, and finds this Label child with
        // GetComponentInChildren(true).
        challenge.levelButton = Inactive(Make("ChallengeLevel", canvas, typeof(RectTransform))).AddComponent<Button>();
        Label("Label", challenge.levelButton.transform, "");

        store.panel = Inactive(Make("ShopPanel", canvas, typeof(RectTransform)));
        menu.buttonBuyBoAds = Button("BuyNoAds", store.panel.transform, store.BuyNoAds);
        menu.buttonBuyBoAds.gameObject.AddComponent<AnimateGiftPanelImage>();
        // The label's term, NO ADS, is set through ForceLocalisation rather than given as text.
        Label("NoAdsLabel", menu.buttonBuyBoAds.transform, "").gameObject.AddComponent<ForceLocalisation>().THERM = "NO ADS";
        menu.buttonRestoreNoAds = Button("RestoreNoAds", store.panel.transform, store.RestoreNoAds);
        Button("CloseShop", store.panel.transform, store.Close);

        continueManager.panel = Inactive(Make("ContinuePanel", canvas, typeof(RectTransform)));
        Label("ContinueTitle", continueManager.panel.transform, "").gameObject.AddComponent<TranslateTmpro>().textToTranslate = "CONTINUE?";
        Button("ContinueVideo", continueManager.panel.transform, continueManager.OnClickContinue);
        // ContinueManager keeps only the no-thanks button, and keeps it as a GameObject.
        continueManager.buttonNoThanks = Button("NoThanks", continueManager.panel.transform, continueManager.OnClickNoThanks).gameObject;

        rateUs.window = Inactive(Make("RateUsPanel", canvas, typeof(RectTransform)));
        Label("RateUsTitle", rateUs.window.transform, "ENJOYING THE GAME?");
        Button("Rate", rateUs.window.transform, rateUs.OnClickNeverShowAgain);
        Button("Later", rateUs.window.transform, rateUs.OnClickLater);
        Button("Never", rateUs.window.transform, rateUs.OnClickNeverShowAgain);

        // The game over menu starts inactive and has a single Restart button.
        menu.gameOverMenu = Inactive(Make("GameOverMenu", canvas, typeof(RectTransform)));
        Button("Restart", menu.gameOverMenu.transform, menu.OnClickRestart);
    }

    static GameObject PlatformPrefab()
    {
        // The root is inactive, so the returned object is a template that shows nothing until a
        // copy is activated.
        var platform = Inactive(Make("Platform", null)).AddComponent<Platform>();
        var cube = Make("Cube", platform.transform, typeof(BoxCollider), typeof(MeshRenderer));
        cube.layer = LayerMask.NameToLayer("PLATFORM");
        // With the BoxCollider's default unit size, the cube spans y -1.45 to -0.65 locally, which
        // is -1.05 plus or minus half of the 0.8 height. The chained assignment also stores that
        // scale as the platform's defaultScale.
        cube.transform.localPosition = new Vector3(0, -1.05f, 0);
        cube.transform.localScale = platform.defaultScale = new Vector3(3, .8f, 3);
        platform.cube = cube.transform;
        platform.meshRenderer = cube.GetComponent<MeshRenderer>();

        var spike = Inactive(Make("Spike", platform.transform, typeof(BoxCollider))).AddComponent<Spike>();
        spike.gameObject.layer = LayerMask.NameToLayer("ENEMY");
        // Centred at -0.35 with a collider 0.6 tall, the spike spans y -0.65 to -0.05, so it
        // stands on the cube's top face.
        spike.transform.localPosition = new Vector3(0, -.35f, 0);
        spike.m_collider = spike.GetComponent<BoxCollider>();
        spike.GetComponent<BoxCollider>().size = new Vector3(.4f, .6f, .4f);
        spike.spikeContainer = Make("SpikeContainer", spike.transform, typeof(MeshRenderer)).transform;
        spike.spikeContainer.localScale = new Vector3(.4f, .6f, .4f);
        spike.m_meshRenderer = spike.spikeContainer.GetComponent<MeshRenderer>();
        // Both fields are private on Spike, so Serialize sets them; defaultScale receives the
        // container's 0.4, 0.6, 0.4.
        Serialize(spike, "platformParent", platform);
        Serialize(spike, "defaultScale", spike.spikeContainer.localScale);
        platform.spike = spike;

        // The diamond and the bonus share the DIAMOND layer and a sphere of radius 0.3, and both
        // start hidden.
        platform.diamond = Inactive(Make("Diamond", platform.transform, typeof(SphereCollider), typeof(Diamond)));
        platform.diamond.layer = LayerMask.NameToLayer("DIAMOND");
        platform.diamond.GetComponent<SphereCollider>().radius = .3f;
        platform.bonus = Inactive(Make("Bonus", platform.transform, typeof(SphereCollider)));
        platform.bonus.layer = LayerMask.NameToLayer("DIAMOND");
        platform.bonus.GetComponent<SphereCollider>().radius = .3f;
        platform.bonus.AddComponent<TalroDor.Boing.Bonus.Bonus>().m_collider = platform.bonus.GetComponent<SphereCollider>();

        var spritePerfect = Inactive(Make("SpritePerfect", platform.transform)).AddComponent<SpritePerfect>();
        // At -0.64 the perfect sprite sits 0.01 above the cube's top at -0.65.
        spritePerfect.transform.localPosition = new Vector3(0, -.64f, 0);
        spritePerfect.platformParent = platform;
        spritePerfect.spriteCircle = Make("Circle", spritePerfect.transform, typeof(SpriteRenderer));
        spritePerfect.spriteArrow = Make("Arrow", spritePerfect.transform, typeof(SpriteRenderer));
        spritePerfect.sr = spritePerfect.spriteCircle.GetComponent<SpriteRenderer>();
        var target = Make("Target", spritePerfect.transform, typeof(BoxCollider), typeof(SpritePerfectSuccess));
        target.layer = LayerMask.NameToLayer("PERFECT");
        // The target is a thin slab collider, 1.2 by 0.05 by 1.2, on the PERFECT layer.
        target.GetComponent<BoxCollider>().size = new Vector3(1.2f, .05f, 1.2f);
        platform.spritePerfect = spritePerfect;

        // The remaining effects and the flag start inactive.
        platform.spritePerfectEffect = Inactive(Make("PerfectEffect", platform.transform, typeof(SpriteRenderer)));
        platform.particleEffectScaleToPick = Inactive(Make("ScaleToPick", platform.transform, typeof(ParticleSystem)));
        platform.flag = Inactive(Make("Flag", platform.transform, typeof(MeshRenderer)));
        return platform.gameObject;
    }

    /// <summary>
    /// GameManager's botPrefab takes the Bot component itself, unlike platformPrefab, which takes
    /// the GameObject.
    /// </summary>
    static Bot BotPrefab()
    {
        var bot = Inactive(Make("Bot", null, typeof(MeshRenderer))).AddComponent<Bot>();
        bot.gameObject.AddComponent<Ranking>().rankText = Make("BotRank", bot.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
        return bot;
    }

    static GameObject Decor(string name, Transform parent, Vector3 position)
    {
        var decor = Inactive(Make(name, parent, typeof(MeshRenderer)));
        decor.transform.localPosition = position;
        // The camera stop is 13.22 in front of the piece: Tree at z 30 gives 16.78, House 36.78
        // and Castle 56.78.
        decor.AddComponent<DecorElementOrder>().cameraPositionZ = position.z - 13.22f;
        return decor;
    }

    static T Effect<T>(string name, Transform parent) where T : Component
    {
        // Makes an inactive particle object and returns the pool element component added to it.
        return Inactive(Make(name, parent, typeof(ParticleSystem))).AddComponent<T>();
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // worldPositionStays false keeps the new object's default local position, rotation and
        // scale; a null parent leaves it at the scene root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Inactive(GameObject go)
    {
        // Returns the same object, so the call can wrap Make inline.
        go.SetActive(false);
        return go;
    }

    static TextMeshProUGUI Label(string name, Transform parent, string text)
    {
        // This is UI text, so it needs a RectTransform; Program prints it only when the text is
        // not empty.
        var label = Make(name, parent, typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent, UnityAction onClick)
    {
        var button = Make(name, parent, typeof(RectTransform)).AddComponent<Button>();
        // Listeners run in the order they were added, so the shared click event fires before the
        // screen's handler.
        button.onClick.AddListener(ListenerManager.onClick.Invoke);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Sets a private serialized field, as the engine does when it loads the scene.
    /// </summary>
    static void Serialize(object target, string field, object value)
    {
        // Only non-public instance fields match. A misspelt name makes GetField return null, and
        // the call then throws NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
