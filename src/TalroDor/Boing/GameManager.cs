/*
 * Runs one play session of a bouncing game. It spawns the start platforms into a shared queue and
 * drives the player through a chain of DOTween up, down and forward tweens, each of which takes
 * the next platform from that queue. EasyTouch swipes move the player sideways, and physics
 * overlap and raycast queries detect hits and falls. Start is a coroutine that waits for the intro
 * camera animation and the menu fades before it arms touch, and the first touch starts the bounce
 * loop. A hit goes through OnBeginGameOver to a continue popup, a free continue in fever mode, or
 * GameOver, which reloads the scene in the background and activates it once the fall or fade and
 * the interstitial callback have finished. Race mode adds bots ranked by z, a platform cap with a
 * finish flag, and side platforms.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using TMPro;
using HedgehogTeam.EasyTouch;
using MoreMountains.NiceVibrations;
using UnityEngine.SceneManagement;
using System.Collections;
using TalroDor.Shop;
using TalroDor.Continue;
using TalroDor.Menu;
using TalroDor.VSRATE;
using TalroDor.Boing.Sounds;
using TalroDor.Boing.Bonus;
using TalroDor.Boing.Race;
using TalroDor.Boing.Challenges;

namespace TalroDor.Boing
{
    /// <summary>
    /// State in fields belongs to this scene instance and is lost when GameOver reloads the scene.
    /// Values that must outlast a run are written through Util or PlayerPrefs.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public Bot botPrefab;

        public const float distancePerfectSprite = .7f;
        public const float distancePerfectScale = 1f;

        #region BLOCK TOUCH

        /// <summary>
        /// Set by the first touch. Before that, UpdateUpgradeManagerPosition snaps the decor
        /// instead of easing it, and the swipe handler ignores input.
        /// </summary>
        public bool gameIsStarted;

        /// <summary>
        /// Height at which the next platform spawns. Each spawn advances it by
        /// FormulaHelper.GetPositionYMove, and it is reset to 0 whenever a run, race or challenge
        /// restarts. The decor also eases its y towards it.
        /// </summary>
        public float positionY;
        /// <summary>
        /// Set by OnSelectChallenge: -50 when the challenge uses the orthographic camera, 0
        /// otherwise.
        /// </summary>
        public int adjustYOrtho;
        public int upDownCount;

        public GameObject m_VoodooSauce;

        public GameObject platformToDisable;
        public FormulaHelper formulaHelper;

        public Transform playerParent;
        public Transform playerSphere;
        public Transform playerShadow;
        public Transform characterTransform;
        public GameObject mopubTestObject;


        /// <summary>
        /// Per-run spawn counters, all reset in SpawnStartPlatforms. spikeCount and
        /// lastNumberPlatformSpritePerfect start at -1 rather than 0.
        /// </summary>
        [NonSerialized]
        public int notMovingPlatformCount = 0;
        [NonSerialized]
        public int diamondCount = 0;
        [NonSerialized]
        public int scaleParticleCount = 0;
        [NonSerialized]
        public int spikeCount = -1;
        [NonSerialized]
        public int lastNumberPlatformSpritePerfect = -1;
        /// <summary>
        /// Score for endless runs only. AddPoint ignores it in race mode and during challenges, and
        /// GameOver reports it to the SDK and stores it as the last score outside race mode.
        /// </summary>
        public int point;
        /// <summary>
        /// Diamond total, loaded from Util in Awake and written back after every change so it
        /// survives the scene reload.
        /// </summary>
        public int diamond;

        public GameObject platformPrefab;


        public Material plateformMaterial;

        public Material jumpEffectMaterial;

        /// <summary>
        /// Guards most gameplay paths. GameOver sets it first thing and returns early when it is
        /// already set, so a run ends at most once.
        /// </summary>
        public bool isGameOver;

        /// <summary>
        /// Forward goal of the player, raised by 5 on each bounce to match the 5-unit z spacing
        /// that SpawnPlatform gives platforms. CheckIfPlayerIsGrounded skips its ray test while
        /// this is still 0 at the first bounce.
        /// </summary>
        private float posZTarget;

        public GameObject TrueRandomGO;

        public bool isOldDevice;
        /// <summary>
        /// Total racers including the player, fixed when DOBot finishes. It turns sorted positions
        /// into rank numbers.
        /// </summary>
        int numOfRacer;
        public float rotationCameraGameOver = -24;

        /// <summary>
        /// Ranking components of the player and every race bot, re-sorted by z on each ranking
        /// update.
        /// </summary>
        private List<Ranking> listRace = new List<Ranking>();
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Real-time length of the camera shake used by every game-over path.
        /// </summary>
        public float cameraGameOverShakeDuration
        {
            get
            {
                return .25f;
            }
        }

        public float playerGameOverFallDuration
        {
            get
            {
                return 1f;
            }
        }

        /// <summary>
        /// Local y offset the player drops by in the GameOver fall animation.
        /// </summary>
        public float playerGameOverFallDistance
        {
            get
            {
                return -10f;
            }
        }

        /// <summary>
        /// Queue of platforms ahead of the player in bounce order. It is stored in GlobalVariable
        /// so every user sees the same instance: SpawnPlatform enqueues at the back and PlayerMove
        /// dequeues the next landing target from the front.
        /// </summary>
        private Queue<Platform> listPlatform
        {
            get
            {
                return GlobalVariable.listPlatform;
            }
            set
            {
                GlobalVariable.listPlatform = value;
            }
        }


        /// <summary>
        /// Camera owned by SmoothCamera2D; it is used for the screen-to-world conversion, the
        /// shakes and the vertical follow tween.
        /// </summary>
        private Camera cam
        {
            get
            {
                return SmoothCamera2D.instance.cam;
            }
        }
        #endregion
        #region UnityEngineFunctions
        /// <summary>
        /// Eases the decor prefab towards the player's x and towards positionY, once per frame from
        /// Update and also during the intro camera animation. Mathf.Lerp clamps its factor to 1.
        /// With deltaTime 0.016 and ratioSpeed 1, speed is 0.05, so x closes 0.08% and y 0.8% of
        /// the gap per frame. Before the game starts, speed 1000000 makes both factors 1, so the
        /// decor snaps. Race mode then overrides either case with 0.3.
        /// </summary>
        private void UpdateUpgradeManagerPosition()
        {
            if (formulaHelper == null)
            {
                formulaHelper = FindObjectOfType<FormulaHelper>();
            }
            Vector3 decorPosition = UpgradeManager.instance.PREFAB_DECOR.transform.position;

            float speed = 0.05f / GlobalVariable.ratioSpeed;
            if (!gameIsStarted)
            {
                // Also forces positionY to 0 until the first touch, so the pre-game decor sits at
                // ground level.
                speed = 1000000f;
                positionY = 0f;
            }
            if (GlobalVariable.isRaceMode)
            {
                speed = 0.3f;
            }
            decorPosition.x = Mathf.Lerp(decorPosition.x, playerParent.position.x, Time.deltaTime * speed);
            decorPosition.y = Mathf.Lerp(decorPosition.y, positionY, Time.deltaTime * 10f * speed);
            UpgradeManager.instance.PREFAB_DECOR.transform.position = decorPosition;
        }

        /// <summary>
        /// Hooks this manager into the global ListenerManager events. Unsusbcribe removes the same
        /// set, and DODestroyStuff calls it when the object is disabled, destroyed or the game
        /// ends.
        /// </summary>
        private void Subscribe()
        {
            ListenerManager.onRaceModeClicked.AddListener(OnRaceModeClicked);
            ListenerManager.onAddPoint.AddListener(AddPoint);
            ListenerManager.onPerfectSuccess.AddListener(OnSpritePerfectSuccess);
            ListenerManager.onPerfectScale.AddListener(OnParticleEffectScale);
            ListenerManager.onUpdateWorldBuilder.AddListener(OnUpgradeWorldBuilder);
            ListenerManager.onUpdateWorldBuilderDone.AddListener(OnUpgradeWorldBuilderDone);
            ListenerManager.doBlockTouch.AddListener(DOBlockTouch);
            ListenerManager.onDespawPlatform.AddListener(OnDespawnPlatform);
            ListenerManager.onAdd1Diamond.AddListener(Add1Diamond);

            ListenerManager.onSelectChallenge.AddListener(OnSelectChallenge);
            ListenerManager.onAnimFadeInEnd.AddListener(OnAnimFadeInEnd);
            ListenerManager.onAnimFadeOutStart.AddListener(OnAnimFadeOutStart);
            ListenerManager.onAnimFadeOutEnd.AddListener(OnAnimFadeOutEnd);
        }

        /// <summary>
        /// Rebuilds the track when the player switches between endless and race. It hides every
        /// pooled platform and bot, spawns a fresh start section and sets up bots again.
        /// </summary>
        private void OnRaceModeClicked(bool isRaceMode)
        {
            if (!isRaceMode)
            {
                CanvasMenuManager.instance.pointText.SetText("0");
            }

            // Recomputed first because ScreenInch multiplies ratioWidth by 1.2 only in race mode.
            ScreenInch();
            UpdateUpgradeManagerPosition();
            foreach (var p in PoolManager.instance.platforms)
            {
                p.gameObject.SetActive(false);
            }

            // The bot pool is shuffled both before and after hiding, so later GetBot calls hand
            // out bots in a random order.
            Util.Shuffle(PoolManager.instance.bots);
            foreach (var b in PoolManager.instance.bots)
            {
                b.gameObject.SetActive(false);
            }
            Util.Shuffle(PoolManager.instance.bots);

            SpawnStartPlatforms();
            InitRace();
        }

        /// <summary>
        /// Resets the track for a chosen challenge level and sets the global time scale from its
        /// game type: 1.5 for FAST, 0.5 for SLOW and 1 otherwise.
        /// </summary>
        private void OnSelectChallenge(ChallengeLevel challengeLevel)
        {
            positionY = 0f;
            if (challengeLevel.challengeCamera == CHALLENGE_CAMERA.CAMERA_ORTHO)
                adjustYOrtho = -50;
            else
                adjustYOrtho = 0;

            UpdateUpgradeManagerPosition();

            foreach (var p in PoolManager.instance.platforms)
            {
                p.gameObject.SetActive(false);
            }

            SpawnStartPlatforms();

            // Time.timeScale affects every scaled DOTween tween, so this speeds up or slows down
            // the whole bounce loop.
            if (challengeLevel.gameType == GAME_TYPE.FAST)
                Time.timeScale = 1.5f;
            else if (challengeLevel.gameType == GAME_TYPE.SLOW)
                Time.timeScale = .5f;
            else
                Time.timeScale = 1f;
        }

        /// <summary>
        /// Each platform that leaves play is replaced by a new one at the far end, which keeps the
        /// queue ahead of the player about the same length. After game over nothing more is
        /// spawned.
        /// </summary>
        private void OnDespawnPlatform(Platform p)
        {
            if (isGameOver) return;

            SpawnPlatform();
        }

        /// <summary>
        /// The removals only run when onAddPoint is non-null, which is taken here as the sign that
        /// the event objects exist.
        /// </summary>
        private void Unsusbcribe()
        {
            if (ListenerManager.onAddPoint != null)
            {
                ListenerManager.onRaceModeClicked.RemoveListener(OnRaceModeClicked);
                ListenerManager.onAddPoint.RemoveListener(AddPoint);
                ListenerManager.onPerfectSuccess.RemoveListener(OnSpritePerfectSuccess);
                ListenerManager.onPerfectScale.RemoveListener(OnParticleEffectScale);
                ListenerManager.onUpdateWorldBuilder.RemoveListener(OnUpgradeWorldBuilder);
                ListenerManager.onUpdateWorldBuilderDone.RemoveListener(OnUpgradeWorldBuilderDone);
                ListenerManager.doBlockTouch.RemoveListener(DOBlockTouch);
                ListenerManager.onDespawPlatform.RemoveListener(OnDespawnPlatform);
                ListenerManager.onAdd1Diamond.RemoveListener(Add1Diamond);
                ListenerManager.onSelectChallenge.RemoveListener(OnSelectChallenge);
                ListenerManager.onAnimFadeInEnd.RemoveListener(OnAnimFadeInEnd);
                ListenerManager.onAnimFadeOutStart.RemoveListener(OnAnimFadeOutStart);
                ListenerManager.onAnimFadeOutEnd.RemoveListener(OnAnimFadeOutEnd);
            }
        }

        /// <summary>
        /// Checked by the swipe and restart-touch handlers. Only OnOpenShop and OnCloseShop change
        /// it; DOBlockTouch only removes or adds the EasyTouch handlers.
        /// </summary>
        public bool BlockTouch = true;
        private void DOBlockTouch(bool block)
        {
            if (block)
            {
                BlockTouchStore();
                return;
            }
            else
            {
                SubscribeEasyTouch();
                return;
            }
        }

        /// <summary>
        /// Removing each handler before adding it keeps every handler registered at most once,
        /// however often this runs.
        /// </summary>
        private void SubscribeEasyTouch()
        {
            EasyTouch.On_TouchStart -= EasyTouch_On_Touch_Start;
            EasyTouch.On_TouchStart += EasyTouch_On_Touch_Start;
            EasyTouch.On_Swipe -= EasyTouch_On_Swipe;
            EasyTouch.On_Swipe += EasyTouch_On_Swipe;
            EasyTouch.On_SwipeStart -= EasyTouch_On_SwipeStart;
            EasyTouch.On_SwipeStart += EasyTouch_On_SwipeStart;
        }

        private void BlockTouchStore()
        {
            EasyTouch.On_TouchStart -= EasyTouch_On_Touch_Start;
            EasyTouch.On_Swipe -= EasyTouch_On_Swipe;
            EasyTouch.On_SwipeStart -= EasyTouch_On_SwipeStart;
        }

        /// <summary>
        /// Unlike BlockTouchStore, this also drops the continue-screen restart handler.
        /// </summary>
        public void UnsuscribeEasyTouch()
        {
            EasyTouch.On_TouchStart -= EasyTouch_On_Touch_Start;
            EasyTouch.On_Swipe -= EasyTouch_On_Swipe;
            EasyTouch.On_SwipeStart -= EasyTouch_On_SwipeStart;
            EasyTouch.On_TouchStart -= WaitForTouchForRestart;
        }

        public void OnOpenShop()
        {
            BlockTouch = true;
            BlockTouchStore();
        }

        public void OnCloseShop()
        {
            BlockTouch = false;
            SubscribeEasyTouch();
        }

        /// <summary>
        /// A world-builder upgrade blocks touch like an open shop, and OnUpgradeWorldBuilderDone
        /// releases it again.
        /// </summary>
        private void OnUpgradeWorldBuilder(int level)
        {
            OnOpenShop();
        }

        private void OnUpgradeWorldBuilderDone(int level)
        {
            OnCloseShop();
        }

        /// <summary>
        /// Skipped entirely when no Player exists. Otherwise it binds the player transforms, puts
        /// the player at the origin where SpawnPlatform_First places the first platform, and resets
        /// the global run state.
        /// </summary>
        private void Awake()
        {
            if (Player.instance == null) return;

            playerParent = Player.instance.transform;
            playerSphere = Player.instance.playerSphere;
            playerShadow = Player.instance.playerShadow;
            characterTransform = Player.instance.characterTransform;

            playerParent.transform.position = Vector3.zero;
            playerSphere.transform.position = Vector3.zero;

            GlobalVariable.Reset();

            positionY = 0f;

            // Layer indices are looked up once; -1 marks them as not yet resolved.
            if (layerENEMY == -1)
                layerENEMY = LayerMask.NameToLayer("ENEMY");
            if (layerDIAMOND == -1)
                layerDIAMOND = LayerMask.NameToLayer("DIAMOND");

            // Touch handlers are removed right after subscribing events, so no touch is read until
            // the intro camera animation in Start calls SubscribeEasyTouch.
            Subscribe();
            UnsuscribeEasyTouch();
            if (formulaHelper == null)
            {
                formulaHelper = GetComponent<FormulaHelper>();
            }

            // The stored count is read and written straight back through Util.SetDiamond.
            diamond = Util.GetDiamond();
            Util.SetDiamond(diamond);
        }

        /// <summary>
        /// A SCALE perfect spins the character once about its up axis over two bounce durations,
        /// one rise and one fall. RotateMode.FastBeyond360 lets the tween do the full 360, and the
        /// end state is forced back to zero. In race mode it also speeds up the bounce.
        /// </summary>
        private void OnSpritePerfectSuccess(PerfectSuccessType successType)
        {
            if (successType == PerfectSuccessType.SCALE)
            {
                characterTransform.DOKill();
                characterTransform.localEulerAngles = Vector3.zero;
                characterTransform.DOLocalRotate(Vector3.up * 360, GlobalVariable.currentSpeedBounceInSeconds * 2 , RotateMode.FastBeyond360).SetEase(Ease.Linear).OnComplete(delegate { characterTransform.localEulerAngles = Vector3.zero; });

                if (GlobalVariable.isRaceMode)
                {
                    formulaHelper.DOTweenBounceSpeed_RaceMode();

                    DOSpeedPlayerEffect();
                }
            }
        }

        /// <summary>
        /// Pulses the player sphere to double size in 0.1 s and back in 0.3 s, then restarts the
        /// speed-up particle.
        /// </summary>
        public void DOSpeedPlayerEffect()
        {
            playerSphere.DOKill();
            playerSphere.localScale = Vector3.one;
            playerSphere.DOScale(Vector3.one * 2, 0.1f).OnComplete(delegate {
                playerSphere.DOScale(Vector3.one, 0.3f);
            });
            // In level mode outside a challenge, the particle is shrunk to 0.001 unless race mode
            // is on, which hides it in practice.
            if (Challenge.instance.currentChallengeLevel.isNull() && Debug.instance.FORCE_LEVELS)
            {
                if (!GlobalVariable.isRaceMode)
                {
                    Player.instance.speedUpParticle.transform.localScale = Vector3.one * .001f;
                }
                else
                {
                    Player.instance.speedUpParticle.transform.localScale = Vector3.one;
                }
            }
            // Deactivating and then reactivating restarts the particle even if it was already
            // playing.
            Player.instance.speedUpParticle.SetActive(false);
            Player.instance.speedUpParticle.SetActive(true);
        }

        private void ResetDecorPosition()
        {
            UpgradeManager.instance.ResetPositions();
        }

        /// <summary>
        /// Non-race runs return every bot to the pool with GetBots(-1). Race runs start with the
        /// player's Ranking as the first entry and spawn the bots through the DOBot coroutine.
        /// Nothing happens after game over, apart from stopping a DOBot that is still running.
        /// </summary>
        public void InitRace()
        {
            // The string form of StopCoroutine matches the StartCoroutine("DOBot") call below, so
            // a second InitRace cancels a spawn still in progress.
            StopCoroutine("DOBot");
            if (isGameOver) return;
            if (!GlobalVariable.isRaceMode)
            {
                PoolManager.instance.GetBots(-1);
                return;
            }

            listRace.Clear();
            listRace = new List<Ranking> { playerParent.GetComponent<Ranking>()};
            StartCoroutine("DOBot");
        }

        /// <summary>
        /// Spawns the configured number of race bots, one per frame, and places bot i at slot i.
        /// Once all are added it fixes numOfRacer and computes the first ranking.
        /// </summary>
        private IEnumerator DOBot()
        {
            for (int i = 0; i < RaceManager.instance.numOfBotsToSpawn; i++)
            {

                var bot = PoolManager.instance.GetBot();
                listRace.Add(bot.GetComponent<Ranking>());
                bot.SetPosition(i);
                // Bots 0, 4, 8 and so on can speed up; the rest cannot.
                if (i % 4 == 0)
                {
                    bot.canSpeedUp = true;
                }

                yield return null;
            }
            numOfRacer = listRace.Count;
            UpdateRanking();
        }

        /// <summary>
        /// Sorts racers by z in ascending order, so the one furthest ahead comes last, and shows
        /// numOfRacer - index as each rank. With 5 racers, index 4 (largest z) shows 1 and index 0
        /// shows 5.
        /// </summary>
        public void UpdateRanking()
        {
            if (GlobalVariable.isRaceMode)
            {
                if (isGameOver) return;

                listRace.Sort(DORanking);
                for (int i = 0; i < listRace.Count; i++)
                {
                    listRace[i].SetText(numOfRacer - i);
                }
            }
        }

        /// <summary>
        /// Comparison for List.Sort: a larger z sorts later, and equal z counts as a tie.
        /// </summary>
        private int DORanking(Ranking c1, Ranking c2)
        {
            if (c1.transform.position.z > c2.transform.position.z)
                return 1;
            else if (c1.transform.position.z == c2.transform.position.z)
                return 0;
            else
                return -1;
        }

        public void SetCanContinueAfterFade(bool _value)
        {
            canContinueAfterFade = true;
        }

        /// <summary>
        /// Counts plays in PlayerPrefs and shows the rating window once the count passes a
        /// threshold that grows with each showing: 10 + 10 × shows × 2. On the first cycle the
        /// limit is 10, so the window shows on the 11th counted play. After that the limit is 30,
        /// then 50. The counter and show count update even when no RateUsManager exists.
        /// </summary>
        public void RateUsIncrement()
        {
            playCount++;
            int nextLimit = numberOfPlayToShowRatingWindows + numberOfPlayToShowRatingWindows * numberOfShowRateUs * numberOfPlayToShowRatingWindows_multiplicator;
            if (playCount > nextLimit)
            {
                numberOfShowRateUs++;
                playCount = 0;
                if (RateUsManager.self == null)
                    return;
                RateUsManager.ShowRateUsWindows();
            }
        }

        /// <summary>
        /// Hides the buy and restore buttons and turns premium on in the SDK when it is not already
        /// active. SDK exceptions are caught and ignored.
        /// </summary>
        public void NoAdsPurchased()
        {
            // Hide la section du shop
            if (CanvasMenuManager.instance.buttonBuyBoAds != null)
            {
                CanvasMenuManager.instance.buttonBuyBoAds.gameObject.SetActive(false);
            }

            if (CanvasMenuManager.instance.buttonRestoreNoAds != null)
            {
                CanvasMenuManager.instance.buttonRestoreNoAds.gameObject.SetActive(false);
            }

            try{
                if (!VoodooSauce.IsPremium())
                {
                    VoodooSauce.EnablePremium();
                }
            }
            catch(Exception e)
            {
            }
        }

        /// <summary>
        /// Plays counted since the rating window last showed, kept in PlayerPrefs.
        /// </summary>
        private int playCount
        {
            get
            {
                return PlayerPrefs.GetInt("rateus_playcount", 0);
            }
            set
            {
                PlayerPrefs.SetInt("rateus_playcount", value);
            }
        }

        private int numberOfShowRateUs
        {
            get
            {
                return PlayerPrefs.GetInt("numberOfShowRateUs", 0);
            }
            set
            {
                PlayerPrefs.SetInt("numberOfShowRateUs", value);
            }
        }

        /// <summary>
        /// Base interval and growth factor for the threshold in RateUsIncrement.
        /// </summary>
        private int numberOfPlayToShowRatingWindows = 10;
        private int numberOfPlayToShowRatingWindows_multiplicator = 2;

        /// <summary>
        /// Camera depth at which screen edges are converted to world units on the first touch.
        /// </summary>
        private float zDist = 15f;
        private float smoothTime = 1f;



        /// <summary>
        /// Start-up sequence, run as a coroutine so it can wait frames and wait on fades, the intro
        /// camera animation and the rating window. The order matters: touch is armed only when the
        /// camera animation completes, and platforms spawn only after that.
        /// </summary>
        private IEnumerator Start()
        {
            AAUtils.SetFrameRate();

            isOldDevice = AAUtils.isOldDevice();

            ScreenInch();

            RenderSettings.fog = false;

            positionY = 0f;

            // ScreenInch runs again one frame later, after the first frame has been rendered.
            yield return null;

            ScreenInch();

            isGameOver = false;

            // Players who chose never to be asked again skip the rating counter. The first session
            // of an install clears its flag instead of counting a play.
            if (PlayerPrefs.GetInt("NEVER SHOW AGAIN", 0) == 1)
            {
                // already rated us
            }
            else
            {
                if (PlayerPrefs.GetInt("FIRST_START_SESSION", 0) == 1)
                {
                    // first start session
                    PlayerPrefs.SetInt("FIRST_START_SESSION", 0);
                }
                else
                {
                    // rateus system
                    RateUsIncrement();
                }
            }

            bool isPremium = false;

            try
            {
                isPremium = VoodooSauce.IsPremium();
            }
            catch (Exception e)
            {

            }

            // Waits a single frame when the menu manager is not yet available.
            if (CanvasMenuManager.instance == null)
            {
                yield return null;
            }

            if (CanvasMenuManager.instance.buttonBuyBoAds != null)
            {
                CanvasMenuManager.instance.buttonBuyBoAds.gameObject.SetActive(!isPremium);
            }

            if (CanvasMenuManager.instance.buttonRestoreNoAds != null)
            {
                CanvasMenuManager.instance.buttonRestoreNoAds.gameObject.SetActive(!isPremium);
            }

            // canContinueAfterFade starts true and SetCanContinueAfterFade only sets it true, so
            // this loop passes straight through unless other code clears the field.
            while (!canContinueAfterFade)
            {
                yield return null;
            }
            yield return null;

            // The camera intro calls AnimationCameraStart_OnUpdate every frame, which keeps touch
            // unsubscribed and the decor following. Its completion subscribes touch and releases
            // the wait below.
            SmoothCamera2D.instance.DOAnimInit(AnimationCameraStart_OnUpdate, AnimationCameraStart_OnComplete);

            while (!canContinueStart)
            {
                yield return null;
            }

            yield return null;

            if(Debug.instance.FORCE_POSITIVE_DEATH)
            {
                CameraPlay.RainDrop_OFF();
            }

            // Bots are set up before the platforms, while InitRace still sees isGameOver false.
            InitRace();

            Player.instance.Reset();
            CanvasMenuManager.instance.pointText.SetText("0");
            CanvasMenuManager.instance.pointText.gameObject.SetActive(false);

            CanvasMenuManager.instance.diamondText.SetText(diamond.ToString());

            // Platforms are spawned only after the camera intro. Until SpawnStartPlatformsDONE is
            // set, swipes and PlayerMove return early.
            SpawnStartPlatforms();

            UpdateUpgradeManagerPosition();
            ResetDecorPosition();
            yield return null;

            CanvasMenuManager.instance.PrepareScale();
            yield return null;

            // Holds the rest of start-up while the rating window is on screen.
            while (RateUsManager.self != null && RateUsManager.isShowing)
            {
                yield return null;
            }
            yield return null;

            // The start menu animation runs only when no challenge level is selected.
            if (Challenge.instance.currentChallengeLevel.isNull())
            {
                CanvasMenuManager.instance.DOStart();
            }

            yield return null;

            // Waits for the menu fade-out, which OnAnimFadeOutEnd reports.
            while(waitForAnimFadeOutEnd)
            {
                yield return null;
            }

            yield return null;

            yield return null;

            yield return null;

            yield return null;




            if (!Debug.instance.FORCE_ACTIVATE_GAME_OVER_MENU)
            {
                try
                {
                    // A first touch during the frames above sets waitForAnimFadeOutEnd back to
                    // true, so the cross promotion is skipped once play has begun.
                    if (!waitForAnimFadeOutEnd)
                    {
                        CanvasMenuManager.instance.ShowCrossPromo();
                    }
                }catch(Exception e)
                {

                }
            }

            // Removed here as well, since the fade-out end is no longer needed after start-up.
            ListenerManager.onAnimFadeOutEnd.RemoveListener(OnAnimFadeOutEnd);

            // The banner is hidden for premium users and old devices. SDK exceptions are caught
            // and ignored.
            try
            {
                // N'affiche pas la bannière lorsque l'utilisateur a acheté "no ads" via l'IAP
                if (VoodooSauce.IsPremium() || AAUtils.isOldDevice())
                {
                    print("&&&&&&&&&&& Banner Hide Banner from game manager ");
                    VoodooSauce.HideBanner();
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Start-up gates. canContinueStart is set by the camera intro completion, and
        /// waitForAnimFadeOutEnd is cleared by the menu fade-out end.
        /// </summary>
        private bool canContinueAfterFade = true;
        private bool canContinueStart;
        private bool waitForAnimFadeOutEnd = true;
        /// <summary>
        /// One-shot: it unregisters itself after clearing the wait flag.
        /// </summary>
        private void OnAnimFadeOutEnd()
        {
            waitForAnimFadeOutEnd = false;
            ListenerManager.onAnimFadeOutEnd.RemoveListener(OnAnimFadeOutEnd);
        }

        private void AnimationCameraStart_OnUpdate()
        {
            UnsuscribeEasyTouch();
            UpdateUpgradeManagerPosition();
        }

        /// <summary>
        /// Completing the intro is what first enables touch input in a session.
        /// </summary>
        private void AnimationCameraStart_OnComplete()
        {
            SubscribeEasyTouch();
            canContinueStart = true;
        }

        private void OnAnimFadeOutStart()
        {

        }

        /// <summary>
        /// Reloads the endless-mode countdown for side platforms from GlobalVariable, at each start
        /// section and whenever the countdown reaches 0.
        /// </summary>
        private void InitNumOfPlatforMultipleEndlessMode()
        {
            waitCountMultiplePatformEndlessMode = GlobalVariable.waitCountMultiplePatformEndlessMode;
            LIMIT_waitCountMultiplePatformEndlessMode = GlobalVariable.LIMIT_waitCountMultiplePatformEndlessMode;
        }

        public int waitCountMultiplePatformEndlessMode = 45;
        public int LIMIT_waitCountMultiplePatformEndlessMode = 45;

        /// <summary>
        /// False while the start section is being built. PlayerMove and the swipe handler return
        /// early until it is true.
        /// </summary>
        bool SpawnStartPlatformsDONE = false;
        /// <summary>
        /// Builds a fresh start section. The counters and queue are reset, the first platform goes
        /// to the origin and is taken off the queue straight away, and 20 more platforms are queued
        /// ahead. EventManager.OnGameStart is raised here and again on the first touch.
        /// </summary>
        private void SpawnStartPlatforms()
        {
            InitNumOfPlatforMultipleEndlessMode();

            SpawnStartPlatformsDONE = false;
            EventManager.OnGameStart();

            positionY = 0f;
            // A new queue replaces the shared one, so platforms from a previous layout are no
            // longer landing targets.
            listPlatform = new Queue<Platform>();
            GlobalVariable.platformCount = 0;
            lastNumberPlatformSpritePerfect = -1;
            diamondCount = 0;
            scaleParticleCount = 0;
            spikeCount = -1;


            formulaHelper.spawnPlatformCount = 0;

            SpawnPlatform_First();


            // The first platform is dequeued at once and becomes lastRemovedPlatform, the platform
            // the player already stands on and the fallback position for a continue.
            lastRemovedPlatform = listPlatform.Dequeue();

            if (formulaHelper == null)
            {
                formulaHelper = GetComponent<FormulaHelper>();
            }

            // Undoes the first platform's count. SpawnPlatform_First moves that platform to z 0,
            // so after this decrement the next platform gets count 1 and z 5, where the first
            // bounce lands with posZTarget 5.
            if (formulaHelper != null)
            {
                --formulaHelper.spawnPlatformCount;
            }

            // Twenty platforms are queued ahead at z 5, 10, … 100, unless a race or level cap
            // stops spawning earlier.
            SpawnStartedPlatformsAfterFirstPlatforms();

            if (null != ListenerManager.onPlatformScale)
            {
                ListenerManager.onPlatformScale.Invoke(3.840428f);
            }

            SpawnStartPlatformsDONE = true;
        }

        private void SpawnStartedPlatformsAfterFirstPlatforms()
        {
            for (int i = 0; i < 20; i++)
            {
                SpawnPlatform();
            }
        }

        /// <summary>
        /// Handles only the first touch of a run. It measures how many world units one screen pixel
        /// covers, removes itself, and starts the bounce loop with PlayerMove.
        /// </summary>
        private void EasyTouch_On_Touch_Start(Gesture gesture)
        {
            if (!gameIsStarted)
            {
                // Converts the left and right screen edges at mid-height to world space at depth
                // zDist. The x difference is the visible world width, which is then divided by the
                // pixel width.
                screenWidthToWorldX = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, cam.pixelHeight / 2f, zDist)).x - cam.ScreenToWorldPoint(new Vector3(0, cam.pixelHeight / 2f, zDist)).x;
                ratioScreenToWorldX = screenWidthToWorldX / cam.pixelWidth;
                EasyTouch.On_TouchStart -= EasyTouch_On_Touch_Start;
                PlayerMove();
                PlayerParentMoveZ();
                CameraMove();
               
                gameIsStarted = true;

                ListenerManager.onAnimFadeOutEnd.RemoveListener(OnAnimFadeOutEnd);
                // Re-arms the wait flag so that Start, if it is still in its final frames, skips
                // the cross promotion.
                waitForAnimFadeOutEnd = true;
                ListenerManager.onGameStart.Invoke();
                formulaHelper.DOTweenBounceSpeed();

                try {
                    VoodooSauce.OnGameStarted();
                    EventManager.OnGameStart();
                }catch(Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Screen position of the previous swipe event. Each event measures only the movement since
        /// the last one.
        /// </summary>
        private Vector2 startPosition_gesture;

        /// <summary>
        /// Only the first finger starts a swipe. The timestamp feeds the speed term in the swipe
        /// handler.
        /// </summary>
        private void EasyTouch_On_SwipeStart(Gesture gesture)
        {
            if (gesture.fingerIndex != 0)
                return;

            startPosition_gesture = gesture.position;
            time = Time.realtimeSinceStartup;
        }

        Vector3 touch_targetPosition;
        Vector3 currentTarget;
        
        /// <summary>
        /// Critically damped follow step: it returns the new position when the target moves from
        /// pastTargetPosition to targetPosition, with a rate of Time.deltaTime × speed. For
        /// example, with past position and past target 0, target 1 and a rate of 1: v = 1, f = 1,
        /// and the result is 1 − 1 + e⁻¹ ≈ 0.37. With a rate of 5: v = 0.2 and the result is ≈
        /// 0.80. A larger rate follows more tightly.
        /// </summary>
        Vector3 SmoothApproach(Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float speed)
        {
            float deltaTime = Time.deltaTime * speed;

            Vector3 v = (targetPosition - pastTargetPosition) / deltaTime;
            Vector3 f = pastPosition - pastTargetPosition + v;

            return targetPosition - v + f * Mathf.Exp(-deltaTime);
        }

        float movePosition;
        /// <summary>
        /// Moves the player sideways by the finger's horizontal movement since the last swipe
        /// event. It does nothing while touch is blocked, the shop or challenge screen is open, the
        /// start section is incomplete, the game has not started or is over, or a second finger is
        /// swiping.
        /// </summary>
        private void EasyTouch_On_Swipe(Gesture gesture)
        {
            if (stopAnimFromChallenge) return;

            if (BlockTouch
                || StoreManager.instance.IsOpen
                || Challenge.instance.IsOpen
                )
            {
                return;
            }

            if (!SpawnStartPlatformsDONE)
                return;

            if (!gameIsStarted) return;

            if (isGameOver) return;

            if (gesture.fingerIndex != 0)
                return;

            // A paused frame is skipped, because SmoothApproach divides by the scaled delta time.
            if (Time.deltaTime == 0f)
                return;

            // Pixels are turned into world units with ratioScreenToWorldX. The default mode scales
            // the result by 1.5.
            if (Debug.instance.FORCE_ACTIVATE_TOUCHV3)
            {
                deltaPosition_gesture = (gesture.position - startPosition_gesture).x * ratioScreenToWorldX;
            }
            else
            {
                deltaPosition_gesture = (gesture.position - startPosition_gesture).x * ratioScreenToWorldX * 1.5f;
            }

            // ratioWidth scales the move up on wider screens. Example: 40 px × 0.01 world units
            // per pixel × 1.5 = 0.6, and with ratioWidth 2 the target is 1.2 units to the side.
            currentTarget = playerParent.position + Vector3.right * deltaPosition_gesture * ratioWidth;

            if (Debug.instance.FORCE_ACTIVATE_TOUCHV3)
            {
                playerParent.position = currentTarget;
            }
            else
            {
                // The step is faster when swipe events arrive close together: 5 divided by the
                // seconds since the previous event. Only x is taken from the smoothed result; y
                // and z stay under the bounce tweens.
                float swipeSpeed = 5f / (Time.realtimeSinceStartup - time);
                playerParent.position = new Vector3(SmoothApproach(playerParent.position, touch_targetPosition, currentTarget, swipeSpeed).x, playerParent.position.y, playerParent.position.z);
            }
            touch_targetPosition = currentTarget;

            // The baseline moves to this event, so the next delta is incremental.
            startPosition_gesture = gesture.position;
            time = Time.realtimeSinceStartup;
        }

        public float screenWidthToWorldX;
        public float ratioScreenToWorldX;
        private Vector3 deltaPosition;
        private float time;
        private float lerpFactor;
        private float deltaPosition_gesture;

        public float width;
        private float ratioWidth;
        /// <summary>
        /// Computes the physical screen width in inches and turns it into ratioWidth, the swipe
        /// gain, clamped to 2–4. A 2.7-inch screen gives 1.17, which is raised to 2. A 6.9-inch
        /// screen gives 3. Race mode then multiplies by 1.2, so 2 becomes 2.4.
        /// </summary>
        private void ScreenInch()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                try
                {
                    // On Android the pixel width comes from DisplayMetricsAndroid. If that throws,
                    // Screen.width is used, as on other platforms.
                    width = DisplayMetricsAndroid.WidthPixels / Screen.dpi;
                }
                catch
                {
                    width = Screen.width / Screen.dpi;
                }
            }
            else
            {
                width = Screen.width / Screen.dpi;
            }

            ratioWidth = width / 2.3f;

            if (ratioWidth < 2)
                ratioWidth = 2;
            if (ratioWidth > 4)
                ratioWidth = 4;

            if (GlobalVariable.isRaceMode)
            {
                ratioWidth *= 1.2f;
            }
        }
        #endregion

        #region CORE

        private const Ease playerAnimEase = Ease.OutCubic;
        private const Ease playerAnimEaseOUT = Ease.InCubic;

        /// <summary>
        /// Only the decor follow runs per frame; the player itself moves by tweens.
        /// </summary>
        private void Update()
        {
            UpdateUpgradeManagerPosition();
        }

        public float currentPosY;
        public float currentPlatformPositionX;

        Platform lastRemovedPlatform;
        private Platform _plt;
        private float _posMoveY;
        private float _diff;
        private float _time;
        private int bounceCount;
        /// <summary>
        /// One bounce. It takes the next platform from the queue, tweens the player up 2.5 units
        /// above it, then down onto it, then calls itself again. A parallel z tween moves the
        /// player 5 units forward over both legs. Hits are checked when the bounce starts, at the
        /// top, and on each z update. The loop ends when game over, a challenge or race success, an
        /// incomplete start section, or the race platform cap stops it.
        /// </summary>
        private void PlayerMove()
        {
            if (!SpawnStartPlatformsDONE)
                return;

            if (stopAnimFromChallenge) return;

            if (isGameOver) return;

            // In race mode and in level mode, the run ends after a set number of bounces. With a
            // limit of 30 platforms this triggers on the 31st call.
            if (GlobalVariable.isRaceMode || !GlobalVariable.isRaceMode && Debug.instance.FORCE_LEVELS)
            {
                bounceCount++;
                if (GlobalVariable.GetNumberOfPlatformRaceMode() == bounceCount - 1)
                {
                    // Every tween is killed and time is frozen before the result is decided.
                    DOTween.KillAll();
                    Time.timeScale = 0f;
                    // A win needs first place in a race, or any level-mode run, and a successful
                    // ground check at this moment.
                    if (Player.instance.GetComponent<Ranking>().last_rank == 1 || !GlobalVariable.isRaceMode && Debug.instance.FORCE_LEVELS)
                    {
                        if (CheckIfPlayerIsGrounded())
                        {
                            RaceManager.instance.textMeshProUGUINumRace.SetText("YOU WIN");
                            SuccessRace();
                            return;
                        }
                    }

                    RaceManager.instance.textMeshProUGUINumRace.SetText("YOU LOSE");
                    // The loss text is re-applied during and after a one-second real-time delay,
                    // since the game is frozen, and GameOver then runs without the fall animation.
                    DOVirtual.DelayedCall(1f, delegate
                   {
                       RaceManager.instance.textMeshProUGUINumRace.SetText("YOU LOSE");
                       GameOver(false);

                   }, true)
                    .SetUpdate(true)
                    .OnUpdate(delegate { RaceManager.instance.textMeshProUGUINumRace.SetText("YOU LOSE"); });
                    return;
                }
            }

            if (!SpawnStartPlatformsDONE && stopAnimFromChallenge && isGameOver)
            {

            }
            else
            {
                // Runs unless the start section is incomplete, a challenge stopped the animation
                // and the game is over, all three together.
                CheckCollision();
            }
            

            // The result is not used here. The check itself triggers game over when nothing solid
            // lies below, and triggers the landing effects on a platform.
            CheckIfPlayerIsGrounded();
            AnimShadow();
            UpdateRanking();
            // The dequeued platform becomes the landing target and the restart point for a
            // continue.
            _plt = listPlatform.Dequeue();
            lastRemovedPlatform = _plt;
            currentPosY = _plt.transform.position.y;
            currentPlatformPositionX = _plt.transform.position.x;
            // The apex is 2.5 above the target. If the player is already higher, it is 2.5 above
            // the player instead, so the rise never turns into a drop. A target at y 1 with the
            // player at 2 peaks at 3.5. A target at y 1 with the player at 4 peaks at 6.5.
            _posMoveY = 2.5f + currentPosY;

            _diff = _posMoveY - playerParent.position.y;
            if (_diff < 0)
            {
                _posMoveY = 2.5f + playerParent.position.y;
            }

            // Fever mode bounces at the maximum speed; otherwise the current speed is used.
            _time = GlobalVariable.isFeverMode ? GlobalVariable.maxSpeedBounceInSeconds: GlobalVariable.currentSpeedBounceInSeconds;

            // The shadow drops to the target platform's height, at a fixed offset below it.
            playerShadow.position = new Vector3(playerShadow.position.x, currentPosY - .618f, playerShadow.position.z);
            playerSphere.position = new Vector3(playerSphere.position.x, playerParent.position.y, playerParent.position.z);
            // Rise with an ease-out, then fall with an ease-in onto the platform's y. Each leg
            // takes _time, so one bounce lasts 2 × _time.
            playerParent.DOMoveY(_posMoveY, _time).SetEase(playerAnimEase).OnComplete(
                delegate
                {
                    UpdateRanking();
                    if (!SpawnStartPlatformsDONE && stopAnimFromChallenge && isGameOver)
                    {

                    }
                    else
                    {
                        CheckCollision();
                    }
                    _time = GlobalVariable.isFeverMode ? GlobalVariable.maxSpeedBounceInSeconds : GlobalVariable.currentSpeedBounceInSeconds;

                    // _time is re-read at the top, so a speed change during the rise applies to
                    // the fall.
                    playerParent.DOMoveY(currentPosY, _time).SetEase(playerAnimEaseOUT).OnComplete(delegate
                        {
                            ListenerManager.onPlayerBounce.Invoke();
                        if (GlobalVariable.isFeverMode)
                        {
                            MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
                        }
                        // The next bounce starts only when no success or challenge stop has been
                        // requested.
                        if (!stopAnimFromChallenge)
                        {
                            PlayerMove();
                        }

                    });

                       
                });


            // Platforms are spaced 5 apart in z, so each bounce covers exactly one platform.
            posZTarget += 5f;

            if (!SpawnStartPlatformsDONE && stopAnimFromChallenge && isGameOver)
            {

            }
            else
            {
                CheckCollision();
            }

            // The forward tween spans both legs, so the player reaches the next platform's z as it
            // lands. Each update keeps the sphere with the parent and drives the camera follow.
            playerParent.DOMoveZ(posZTarget, _time * 2f).SetEase(Ease.Linear).OnUpdate(delegate {

                if (!SpawnStartPlatformsDONE && stopAnimFromChallenge && isGameOver)
                {

                }
                else
                {
                    CheckCollision();
                }
                playerSphere.position = new Vector3(playerSphere.position.x, playerParent.position.y, playerParent.position.z);
                ListenerManager.onPlayerMove.Invoke(playerParent.position);
                ListenerManager.doUpdateSmoothCamera.Invoke();
            });

            // The camera rises towards the target platform's height plus the SmoothCamera2D y,
            // over seven bounce durations.
            cam.transform.DOMoveY(SmoothCamera2D.instance.y + currentPosY, GlobalVariable.currentSpeedBounceInSeconds * 7f).SetEase(Ease.Linear);
        }

        private void PlayerParentMoveZ()
        {
        }

        private void CameraMove()
        {
        }

        /// <summary>
        /// A one-slot buffer shared by both overlap queries, so only the first collider found is
        /// examined.
        /// </summary>
        public Collider[] hitColliders = new Collider[1];
        private int layerENEMY =-1;
        private int layerDIAMOND =- 1;

        private ICollision iCollision;

        /// <summary>
        /// Looks for an enemy- or diamond-layer collider within 0.6 units of the player. When its
        /// ICollision handler reports true, the game-over path starts.
        /// </summary>
        private void CheckCollision()
        {
            int colCount = Physics.OverlapSphereNonAlloc(playerParent.position, .6f, hitColliders, 1 << layerENEMY | 1 << layerDIAMOND);
            if (colCount > 0)
            { // colliding
                // Disabled colliders are ignored, so objects that have been switched off do not
                // count.
                if (hitColliders[0] == null)
                {
                    return;
                }
                if (!hitColliders[0].enabled)
                {
                    return;
                }

                if (hitColliders[0].gameObject.layer == layerENEMY || hitColliders[0].gameObject.layer == layerDIAMOND)
                {
                    iCollision = hitColliders[0].transform.GetComponent<ICollision>();
                    // The hit object's own DOOnTriggerEnter decides whether the contact is fatal.
                    if (iCollision != null && iCollision.DOOnTriggerEnter())
                    {
                        OnBeginGameOver();
                    }
                }
            }
        }

        /// <summary>
        /// The shadow shrinks to nothing during the rise, then grows back to 0.08 during the fall.
        /// </summary>
        private void AnimShadow()
        {
            if (isGameOver) return;

            playerShadow
                .DOScale(0, GlobalVariable.currentSpeedBounceInSeconds)
                .SetEase(Ease.OutExpo)
                .OnComplete(
                delegate
                {
                    playerShadow.DOScale(.08f, GlobalVariable.currentSpeedBounceInSeconds).SetEase(Ease.InExpo);
                });
        }

        private RaycastHit hit;
        private Platform platformCheckGround;
        private SpriteScaleCollider spriteScaleColliderCheckGround;
        private int layerColisionCheckGrounded;

        /// <summary>
        /// Casts a ray 10 units down, starting 1 unit above the sphere, against the enemy layer and
        /// layers 8 and 12. Missing everything means the player is off the track, which starts game
        /// over. An enemy hit goes to its ICollision handler. Layer 8 is read as part of a
        /// Platform. Layer 12 goes to a SpriteScaleCollider. It returns false whenever game over
        /// starts or has already happened, and true otherwise.
        /// </summary>
        private bool CheckIfPlayerIsGrounded()
        {
            if (isGameOver) return false;

            // While posZTarget is still 0 at the first bounce, the player stands on the start
            // platform and is not tested.
            if (posZTarget > 4)
            {

                if (Physics.Raycast(playerSphere.position + Vector3.up, playerSphere.TransformDirection(Vector3.down), out hit, 10f, 1 << layerENEMY | 1 << 8 | 1 << 12))
                {
                    platformCheckGround = null;
                    spriteScaleColliderCheckGround = null;

                    layerColisionCheckGrounded = hit.transform.gameObject.layer;

                    if (layerColisionCheckGrounded == layerENEMY)
                    {
                        iCollision = hit.transform.GetComponent<ICollision>();
                        if (iCollision != null && iCollision.DOOnTriggerEnter())
                        {
                            OnBeginGameOver();
                            return false;
                        }
                    }
                    else if (layerColisionCheckGrounded == 8)
                    {
                        // The Platform component is taken from the hit object's parent.
                        platformCheckGround = hit.transform.parent.GetComponent<Platform>();
                        if (platformCheckGround != null)
                        {
                            // A tighter 0.15-unit overlap at the hit part catches enemies or
                            // diamonds resting on the platform.
                            int colCount = Physics.OverlapSphereNonAlloc(hit.transform.position, .15f, hitColliders, 1 << layerENEMY | 1 << layerDIAMOND);

                            if (colCount > 0)
                            { // colliding
                                if (hitColliders[0] == null)
                                {
                                    return false;
                                }
                                if (!hitColliders[0].enabled)
                                {
                                    return false;
                                }

                                if (hitColliders[0].gameObject.layer == layerENEMY || hitColliders[0].gameObject.layer == layerDIAMOND)
                                {
                                    iCollision = hitColliders[0].transform.GetComponent<ICollision>();
                                    if (iCollision != null && iCollision.DOOnTriggerEnter())
                                    {
                                        OnBeginGameOver();
                                        return false;
                                    }
                                }
                            }

                            //can die by spike
                            if (platformCheckGround.spike.gameObject.activeInHierarchy && Vector3.Distance(hit.transform.position, platformCheckGround.spike.transform.position) < .1f)
                            {
                                // Reached only when the platform's active spike lies within 0.1
                                // units of the hit part. The spike plays its own trigger, and the
                                // run ends.
                                platformCheckGround.spike.DOOnTriggerEnter();
                                OnBeginGameOver();
                                return false;
                            }
                            //quand anim saut
                            platformCheckGround.OnPlayerBounce(hit.point, false);
                            // A clean landing gives the platform its bounce and perfect effects,
                            // with the current score.
                            platformCheckGround.DOPerfectEffect(point);
                        }
                    }
                    else if (layerColisionCheckGrounded == 12)
                    {
                        // Layer 12 hits act at the ray's contact point instead of ending the run.
                        spriteScaleColliderCheckGround = hit.transform.GetComponent<SpriteScaleCollider>();
                        if (spriteScaleColliderCheckGround != null)
                        {
                            spriteScaleColliderCheckGround.DOAction(hit.point);
                        }
                    }
                }
                else
                {
                    // The ray found no ground below the player.
                    OnBeginGameOver();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Starts the game-over path. The global event is raised first. During a challenge nothing
        /// else happens here. In fever mode a camera shake leads straight to a free continue.
        /// Otherwise the first failure offers the continue popup, and any later failure or a popup
        /// exception shakes the camera and calls GameOver.
        /// </summary>
        public void OnBeginGameOver()
        {
            if (Debug.instance.FORCE_POSITIVE_DEATH)
            {
                CameraPlay.RainDrop_ON();
            }

            ListenerManager.onGameOver.Invoke();

            if (!Challenge.instance.currentChallengeLevel.isNull()) return;

            MMVibrationManager.Haptic(HapticTypes.Failure);

            // Time is frozen, and the shake uses unscaled time so it still plays.
            if (GlobalVariable.isFeverMode)
            {
                playerShadow.gameObject.SetActive(false);
                DOTween.KillAll();
                Time.timeScale = 0;
                cam.DOShakePosition(cameraGameOverShakeDuration, 1f, 1000, 90f, true).SetUpdate(true).OnComplete(() => { ContinueSuccessLogic(); });
            }
            else
            {
                if (!alreadyShowContinuePopup)
                {
                    try
                    {
                        ShowContinuePopup();
                    }catch(Exception e)
                    {
                        // If the popup throws, the code falls back to the same sequence as a
                        // repeat failure.
                        playerShadow.gameObject.SetActive(false);
                        DOTween.KillAll();
                        Time.timeScale = 0;
                        cam.DOShakePosition(cameraGameOverShakeDuration, 1f, 1000, 90f, true).SetUpdate(true).OnComplete(() => { Time.timeScale = 1; GameOver(); });
                    }
                }
                else
                {
                    playerShadow.gameObject.SetActive(false);
                    DOTween.KillAll();
                    Time.timeScale = 0;
                    cam.DOShakePosition(cameraGameOverShakeDuration, 1f, 1000, 90f, true).SetUpdate(true).OnComplete(() => { Time.timeScale = 1; GameOver(); });
                }
            }
        }

        /// <summary>
        /// Set when the popup first shows; it allows one continue offer per run. It is also
        /// reported to EventManager on game over.
        /// </summary>
        public bool alreadyShowContinuePopup = false;
        private Platform[] _listPlatformRestart;
        /// <summary>
        /// Set by race and challenge success. It stops the bounce loop, the swipe handler and
        /// collision checks during the celebration.
        /// </summary>
        public bool stopAnimFromChallenge;
        /// <summary>
        /// Freezes time and shakes the camera. Race mode then declines the continue at once; other
        /// modes show the continue screen with ContinueCallback.
        /// </summary>
        private void ShowContinuePopup()
        {
            alreadyShowContinuePopup = true;
            Time.timeScale = 0;
            playerShadow.gameObject.SetActive(false);
            cam.DOShakePosition(cameraGameOverShakeDuration, 1f, 1000, 90f, true).SetUpdate(true).OnComplete(() =>
            {


                if (GlobalVariable.isRaceMode)
                {
                    ContinueCallback(false);
                    return;
                }

                ContinueManager.instance.Show(ContinueCallback);
            });
        }

        /// <summary>
        /// A successful continue rebuilds the track around the player; a refusal ends the run.
        /// </summary>
        private void ContinueCallback(bool success)
        {
            if (success)
            {
                ContinueSuccessLogic();
            }
            else
            {
                GameOver();
            }
        }

        /// <summary>
        /// Puts the player back on the last platform landed on and pulls the next platforms into a
        /// line leading to a restart platform, with all tweens on unscaled time while the game is
        /// frozen. It then waits for a touch before unfreezing. In race mode, when the restart
        /// point would be the last queued platform, the race counts as won.
        /// </summary>
        private void ContinueSuccessLogic()
        {
            if(Debug.instance.FORCE_POSITIVE_DEATH)
            {
                CameraPlay.RainDrop_OFF();
            }
            // Leaving fever mode restores the last spawned platform's material to the queued
            // platforms, hides their race side platforms, and ends the fever bonus.
            if (GlobalVariable.isFeverMode)
            {
                foreach (Platform p in listPlatform)
                {
                    p.SetMaterial(lastSpawnPlatform.GetMaterial());
                    if (GlobalVariable.isRaceMode && p.racePlatformLinked != null)
                        p.racePlatformLinked.gameObject.SetActive(false);
                }

                BonusManager.instance.FeverModeEnd();

            }

            //tuto
            CanvasMenuManager.instance.tutoAtStart.gameObject.SetActive(true);

            // The camera recentres on the x of the platform the player was heading for.
            cam.transform.DOMoveX(currentPlatformPositionX, 0.3f).SetUpdate(true).OnUpdate(delegate { ListenerManager.doUpdateSmoothCamera.Invoke(); });

            //ajuster la position du player
            Time.timeScale = 0;
            // The player snaps to the platform it last took off from.
            Vector3 playerCurrenPosition = playerParent.position;
            playerCurrenPosition.x =  lastRemovedPlatform.transform.position.x;
            playerCurrenPosition.y = lastRemovedPlatform.transform.position.y;
            playerCurrenPosition.z = lastRemovedPlatform.transform.position.z;

            // Outside challenges, in race or endless mode, that platform's scale pick-up is
            // hidden.
            if (Challenge.instance.currentChallengeLevel.isNull())
            {
                if (GlobalVariable.isRaceMode || !Debug.instance.FORCE_LEVELS)
                {
                    lastRemovedPlatform.particleEffectScaleToPick.SetActive(false);
                }
            }
            playerParent.position = playerCurrenPosition;

            playerSphere.localPosition = playerParent.position;

            //casser les anims
            foreach (Platform p in PoolManager.instance.platforms)
            {
                // Platforms still tweening are stopped and lined up with the player's new x.
                if (p.gameObject.activeInHierarchy)
                {
                    if(DOTween.IsTweening(p.transform))
                    {
                        p.transform.DOKill();
                        Vector3 pos = p.transform.position;
                        pos.x = playerParent.position.x;
                        p.transform.position = pos;
                    }
                }
            }

            // Every pooled spike is disabled, its collider switched off and its tween killed, so
            // the restart path is free of spikes.
            foreach (Platform p in PoolManager.instance.platforms)
            {
                p.activateSpkike = false;
                p.spike.gameObject.SetActive(false);
                p.spike.m_collider.enabled = false;
                p.spike.spikeContainer.DOKill();

            }

            _listPlatformRestart = this.listPlatform.ToArray();

            Platform _platformRestart = null;

            // The restart platform is the 11th queued platform, or the last one when fewer are
            // queued.
            int pFlagIndex = Mathf.Min(10, listPlatform.Count - 1);
            // If the restart index reaches the last queued platform in race mode, the finish is
            // effectively reached, so the race counts as won.
            if (GlobalVariable.isRaceMode && pFlagIndex >= _listPlatformRestart.Length - 1)
            {
                _platformRestart = PoolManager.instance.platforms.Find(pl=> { return pl.gameObject.activeInHierarchy && pl.flag.activeInHierarchy; });

                SuccessRace();
                return;
            }
            else
            {
                _platformRestart = _listPlatformRestart[pFlagIndex];
            }
            // Each platform before the restart point is placed on a straight line by weight
            // percent = 1 − i / pFlagIndex. With pFlagIndex 10, i = 0 lands on the player and i =
            // 5 halfway to the restart platform.
            float fIndex = pFlagIndex;
            for (int i = 0; i < pFlagIndex; i++)
            {
                Platform p = _listPlatformRestart[i];
                float percent = (1 - i / fIndex);
                float percentInv = (1 - percent);

                if (Challenge.instance.currentChallengeLevel.isNull())
                {
                    if (GlobalVariable.isRaceMode || !Debug.instance.FORCE_LEVELS)
                    {
                        p.particleEffectScaleToPick.SetActive(false);
                    }
                }

                // The moves use unscaled time and start 0.30 s plus 0.15 s per index, so the line
                // forms one platform after another.
                p.transform.DOMoveX(percent * playerParent.position.x + percentInv * _platformRestart.transform.position.x, 0.5f).SetUpdate(true).SetDelay(0.30f + (i * 0.15f));
                p.transform.DOMoveY(percent * lastRemovedPlatform.transform.position.y + percentInv * _platformRestart.transform.position.y, 0.5f).SetUpdate(true).SetDelay(0.30f + (i * 0.15f));
            }
            playerShadow.gameObject.SetActive(true);

            // Registered once; the handler removes itself on the first accepted touch.
            EasyTouch.On_TouchStart -= WaitForTouchForRestart;
            EasyTouch.On_TouchStart += WaitForTouchForRestart;
        }

        /// <summary>
        /// Ends the continue pause on a touch, unless touch is blocked or the shop or challenge
        /// screen is open. It unfreezes time, grows the platforms and applies the continue speed
        /// change, then hides the tutorial.
        /// </summary>
        private void WaitForTouchForRestart(Gesture g)
        {
            if (BlockTouch
                || StoreManager.instance.IsOpen
                || Challenge.instance.IsOpen
                )
            {
                return;
            }

            // Restoring the time scale resumes the scaled tweens that were only paused, not
            // killed, by the freeze.
            Time.timeScale = 1;
            if (Challenge.instance.currentChallengeLevel.isNull())
            {
                if (GlobalVariable.isRaceMode || !Debug.instance.FORCE_LEVELS)
                {
                    formulaHelper.IncreaseScale(listPlatform, playerParent.position, plateformMaterial, jumpEffectMaterial);
                }
            }

            formulaHelper.UpgradeSpeedBounceWithContinue();
            EasyTouch.On_TouchStart -= WaitForTouchForRestart;

            CanvasMenuManager.instance.tutoAtStart.gameObject.SetActive(false);
        }



        /// <summary>
        /// On a successful scale pick-up, the queued platforms grow around the player and the
        /// character flips once forward about its x axis over two bounce durations.
        /// </summary>
        public void OnParticleEffectScale(bool success)
        {
            if (!success) return;

            formulaHelper.IncreaseScale(listPlatform, playerParent.position, plateformMaterial, jumpEffectMaterial);

            characterTransform.DOKill();
            characterTransform.localEulerAngles = Vector3.zero;
            characterTransform.DOLocalRotate(Vector3.right * 360, GlobalVariable.currentSpeedBounceInSeconds * 2, RotateMode.FastBeyond360).SetEase(Ease.Linear).OnComplete(delegate { characterTransform.localEulerAngles = Vector3.zero; });
        }

        /// <summary>
        /// Re-registers the first-touch handler and, without duplicates, the swipe handlers.
        /// </summary>
        private void RestartWithContinue()
        {
            EasyTouch.On_TouchStart += EasyTouch_On_Touch_Start;

            EasyTouch.On_Swipe -= EasyTouch_On_Swipe;
            EasyTouch.On_Swipe += EasyTouch_On_Swipe;
            EasyTouch.On_SwipeStart -= EasyTouch_On_SwipeStart;
            EasyTouch.On_SwipeStart += EasyTouch_On_SwipeStart;
        }

        /// <summary>
        /// Ends a lost race: it counts the loss in PlayerPrefs, freezes everything and moves the
        /// main camera in one real-time second to a fixed offset from the active finish-flag
        /// platform, then calls GameOver.
        /// </summary>
        public void GameOverRace()
        {
            PlayerPrefs.SetFloat("GameOverRaceCount", 1 + PlayerPrefs.GetFloat("GameOverRaceCount", 0));
            PlayerPrefs.Save();

            DOTween.KillAll();

            Time.timeScale = 0;

            // The finish platform is the active pooled platform whose flag is showing.
            Platform _platformRestart = PoolManager.instance.platforms.Find(pl => { return pl.gameObject.activeInHierarchy && pl.flag.activeInHierarchy; });


            Camera.main.transform.DOMoveX                   (_platformRestart.transform.position.x                  , 1f).SetUpdate(true);
            Camera.main.transform.DOMoveY                   (_platformRestart.transform.position.y + 6.4f           , 1f).SetUpdate(true);
            Camera.main.transform.DOMoveZ                   (_platformRestart.transform.position.z - 13.22f        , 1f).SetUpdate(true).OnStart(delegate {
                                                                                                                                
                                                                                                                            })
                                                                                                                            .OnUpdate(delegate {

                                                                                                                            })
                                                                                                                            .OnComplete(delegate {
                                                                                                                                GameOver();
                                                                                                                            });
        }

        private RaycastHit hitChallenge;

        /// <summary>
        /// Ends a won race, or a passed level in level mode. It clears the race loss count, stops
        /// the bounce loop, shows a success banner worth 20 diamonds, and freezes time. Then it
        /// plays the celebration hops, adds 20 diamonds and advances the race or endless level.
        /// When the hops finish, it raises game over and calls GameOver without the fall animation.
        /// </summary>
        public void SuccessRace()
        {
            PlayerPrefs.SetFloat("GameOverRaceCount", 0);
            PlayerPrefs.Save();
            // Stops further PlayerMove calls and swipes while the celebration plays.
            stopAnimFromChallenge = true;
            Challenge.instance.canvasGroup.alpha = 0;

            foreach (Platform p in PoolManager.instance.platforms)
            {
                p.DisableAllEffects();
            }

            CanvasMenuManager.instance.challengeType.SetText($"{AALocalizationManager.instance.Translate("SUCCESS")}!!");
            CanvasMenuManager.instance.challengeTarget.SetText($"+20 {AALocalizationManager.instance.Translate("DIAMONDS")}");

            // Killing all tweens before the celebration removes the bounce tweens still running.
            DOTween.KillAll();
            Time.timeScale = 0;

            float rayDistance = 256f;

            Vector3 direction = playerSphere.TransformDirection(Vector3.down);
            Platform platform = null;

            // Finds the platform under the player; its part's parent carries the Platform
            // component.
            if (Physics.Raycast(playerSphere.position, direction, out hitChallenge, rayDistance))
            {
                Transform parent = hitChallenge.transform.parent;
                if (parent != null)
                {
                    platform = parent.GetComponent<Platform>();
                }
            }
            // The player is snapped onto the platform found under it, within 256 units, if any,
            // before the celebration hop.
            if (platform != null)
                playerSphere.transform.position = platform.transform.position;

            if (!GlobalVariable.isRaceMode && Debug.instance.FORCE_LEVELS)
            {
                FindObjectOfType<CanvasMenuManager>().pointText.SetText("\nLEVEL " + GlobalVariable.ENDLESS_LEVEL + " PASSED");
            }


            // The win text is re-applied on every hop update.
            AnimPlayerSuccess(delegate { RaceManager.instance.textMeshProUGUINumRace.SetText("YOU WIN"); }, delegate
            {
                Time.timeScale = 1;
                ListenerManager.onGameOver.Invoke();
                GameOver(false);
            });
            // The diamonds arrive over about three real seconds, within the 3.6-second celebration
            // that GameOver follows.
            SpawnDiamondSuccess(20, true);

            // The level counter rises by one for level mode and the race level by one for races;
            // plain endless runs change neither.
            if(!GlobalVariable.isRaceMode && Debug.instance.FORCE_LEVELS)
            {
                GlobalVariable.SetLevelEndlessWithoutNotif(GlobalVariable.ENDLESS_LEVEL + 1);
            }
            else if(GlobalVariable.isRaceMode)
            {
                GlobalVariable.RACE_LEVEL += 1;
            }
        }

        /// <summary>
        /// Same celebration as SuccessRace, for a solved challenge. Listeners are removed first,
        /// and a level that was already solved gives no diamonds and shows an empty target line.
        /// </summary>
        public void SuccessChallenge(bool isAlreadySolved)
        {
            DODestroyStuff();

            stopAnimFromChallenge = true;
            Challenge.instance.canvasGroup.alpha = 0;

            foreach (Platform p in PoolManager.instance.platforms)
            {
                p.DisableAllEffects();
            }

            CanvasMenuManager.instance.challengeType.SetText($"{AALocalizationManager.instance.Translate("SUCCESS")}!!");
            if(isAlreadySolved)
            {
                CanvasMenuManager.instance.challengeTarget.SetText(string.Empty);
            }
            else
            {
                CanvasMenuManager.instance.challengeTarget.SetText($"+20 {AALocalizationManager.instance.Translate("DIAMONDS")}");
            }

            DOTween.KillAll();
            Time.timeScale = 0;

            float rayDistance = 256f;

            Vector3 direction = playerSphere.TransformDirection(Vector3.down);
            Platform platform = null;

            if (Physics.Raycast(playerSphere.position, direction, out hitChallenge, rayDistance))
            {
                Transform parent = hitChallenge.transform.parent;
                if (parent != null)
                {
                    platform = parent.GetComponent<Platform>();
                }
            }
            if (platform != null)
                playerSphere.transform.position = platform.transform.position;

            AnimPlayerSuccess(null, delegate
            {
                Time.timeScale = 1;
                GameOver(false);
            });
            if (!isAlreadySolved)
                SpawnDiamondSuccess(20, true);
        }

        /// <summary>
        /// Plays the celebration on unscaled time: 12 yo-yo legs of 0.3 s each give six hops 3
        /// units above the sphere over 3.6 s. The sphere follows the parent each update. Diamonds
        /// are saved when the hops end, and then onComplete runs.
        /// </summary>
        public void AnimPlayerSuccess(Action onUpdate, Action onComplete)
        {
            playerShadow.gameObject.SetActive(false);
            playerParent
                .DOMoveY(playerSphere.transform.position.y + 3f, 0.3f)
                .SetEase(Ease.OutCubic)
                .SetLoops(12, LoopType.Yoyo)
                .SetUpdate(true)
                .OnUpdate(delegate
                {
                    playerSphere.localPosition = playerParent.position;
                    if (onUpdate != null)
                        onUpdate.Invoke();
                }).OnComplete(
                    delegate
                    {
                        playerShadow.gameObject.SetActive(true);
                        Util.SetDiamond(diamond);
                        if (onComplete != null)
                            onComplete.Invoke();
                    });
        }

        /// <summary>
        /// Adds count diamonds. With animation, the additions spread over about 3 real seconds,
        /// each showing a diamond particle beside the player with a haptic and a sound. Without
        /// animation, all are added at once.
        /// </summary>
        public void SpawnDiamondSuccess(int count, bool withAnimation = true)
        {
            if (withAnimation)
            {
                // The spacing is 0.15 × 20 / count. For 20 diamonds the delays are 0, 0.15, … 2.85
                // s. For 10 diamonds they are 0, 0.3, … 2.7 s.
                float diamondSpawnTime = 20f / count;
                for (int i = 0; i < count; i++)
                {
                    DOVirtual.DelayedCall(i * .15f * diamondSpawnTime, delegate
                    {
                        ParticleSystem pt = PoolManager.instance.GetDiamondParticle();
                        pt.transform.position = playerSphere.position + Vector3.right * Util.GetRandomNumber(-2f, -1f, 1f, 2f) + Vector3.up * Util.GetRandomNumber(-2f, -1f, 1f, 2f);
                        pt.gameObject.SetActive(true);
                        MMVibrationManager.Haptic(HapticTypes.Success);
                        ForceAdd1Diamond();
                        if(null!=SoundManager.instance)
                        {
                            SoundManager.instance.OnAdd1Diamond();
                        }
                    }, true);
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    ForceAdd1Diamond();
                }
            }
        }

        /// <summary>
        /// Failure path for challenges. Platform tweens are stopped, touch is removed and time is
        /// frozen, then a real-time camera shake unfreezes time and calls GameOver.
        /// </summary>
        public void GameOverChallenge()
        {
            Challenge.instance.canvasGroup.alpha = 0;
            foreach (var p in PoolManager.instance.platforms)
            {
                p.transform.DOKill();
            }
            UnsuscribeEasyTouch();
            playerShadow.gameObject.SetActive(false);
            DOTween.KillAll();
            Time.timeScale = 0;
            cam.DOShakePosition(cameraGameOverShakeDuration, 1f, 1000, 90f, true).SetUpdate(true).OnComplete(() => { Time.timeScale = 1; GameOver(); });
        }

        /// <summary>
        /// Ends the run once. It removes listeners, starts the scene reload with activation held,
        /// saves counts, diamonds and the last score, and after half a real second shows an
        /// interstitial when one is available. With the fall animation, the player drops and
        /// shrinks; without it, the sphere vanishes. Either way, the flag set at the end lets the
        /// reload coroutine continue.
        /// </summary>
        private void GameOver(bool withFallAnimation = true)
        {
            if (isGameOver)
                return;

            DODestroyStuff();

            Challenge.instance.canvasGroup.alpha = 0;

            PlayerPrefs.SetInt("GAME OVER COUNT PROGRESSION", PlayerPrefs.GetInt("GAME OVER COUNT PROGRESSION", 0) + 1);

            // The reload starts at once but stays inactive. WaitForAnimationFallAndFadeInCompleted
            // allows activation later.
            _async = Util.ReloadLevel();
            _async.allowSceneActivation = false;

            UnsuscribeEasyTouch();

            isGameOver = true;
            // Unfreezes time, so the scaled tweens started here and by the menu can run.
            FormulaHelper.numberOfPlay += 1;
            Time.timeScale = 1;

            try
            {
                VoodooSauce.OnGameFinished(point);
                EventManager.OnGameOver(point, alreadyShowContinuePopup);
            }catch(Exception e)
            {

            }

            // In race mode the stored last score is the race level times 300; at level 4 it is
            // 1200.
            Util.SetDiamond(diamond);
            if (GlobalVariable.isRaceMode)
            {
                Util.SetLastScore(RaceManager.instance.levelRace * 300);
            }
            else
            {
                Util.SetLastScore(point);
            }
            // Tweens are killed before the delayed ad call and the fall tweens are created below,
            // so those survive.
            DOTween.KillAll();
            playerShadow.gameObject.SetActive(false);



            try
            {
                // Every outcome, including an SDK exception, leads to
                // MyInterstitialCompleteCallback, so the reload coroutine always starts.
                DOVirtual.DelayedCall(0.5f, delegate
                   {
                       // In the editor, premium users skip the interstitial.
                       if(VoodooSauce.IsPremium() && Application.isEditor)
                       {
                           MyInterstitialCompleteCallback();
                       }else
                       {
                            try
                            {
                                 if (VoodooSauce.IsInterstitialAvailable())
                                 {
                                    VoodooSauce.ShowInterstitial(MyInterstitialCompleteCallback);
                                 }
                                 else
                                 {
                                    MyInterstitialCompleteCallback();
                                 }
                            }catch(Exception e)
                            {
                                MyInterstitialCompleteCallback();
                            }
                       }

                   }, true);
            }
            catch (Exception e)
            {
                MyInterstitialCompleteCallback();
            }

            if (withFallAnimation)
            {
                if (!Debug.instance.FORCE_ACTIVATE_GAME_OVER_MENU)
                {
                    CanvasMenuManager.instance.OnGameOver();
                }

                // The player falls 10 units over 1 s. During the last 0.1 s it also scales to
                // zero, with the sphere copying the scale, all on unscaled time.
                playerParent.DOScale(Vector3.zero, playerGameOverFallDuration * 0.1f).SetDelay(playerGameOverFallDuration * 0.9f).SetUpdate(true).OnUpdate(delegate
                {
                    playerSphere.localScale = playerParent.localScale;
                }); ;
                playerParent.DOLocalMoveY(playerGameOverFallDistance, playerGameOverFallDuration).OnUpdate(delegate
                {
                    playerSphere.position = playerParent.position;
                }).SetUpdate(true).OnComplete(delegate
                {
                    Challenge.instance.canvasGroup.alpha = 0;
                    animFallCompleted = true;
                });
            }
            else
            {
                // Without the fall, the sphere shrinks in 0.1 s and the game-over menu opens at
                // once.
                playerSphere.DOScale(Vector3.zero, .1f);
                CanvasMenuManager.instance.OnGameOver();
                animFallCompleted = true;
            }
        }

        /// <summary>
        /// Set when the fall ends, or at once when there is no fall; it lets the reload coroutine
        /// continue.
        /// </summary>
        bool animFallCompleted = false;
        void MyInterstitialCompleteCallback()
        {
            StartCoroutine(WaitForAnimationFallAndFadeInCompleted());
            
        }

        /// <summary>
        /// Set by the fade-in end event. The reload coroutine also continues on this flag.
        /// </summary>
        bool animFadeInCompleted = false;

        private void OnAnimFadeInEnd()
        {
            animFadeInCompleted = true;
        }

        /// <summary>
        /// Pending scene load started in GameOver; it is public so other code can release its
        /// activation.
        /// </summary>
        public AsyncOperation _async;
        /// <summary>
        /// Waits until the fall or the fade-in has finished and the load has been prepared, then
        /// releases the new scene unless the game-over menu is forced. The challenge panel is kept
        /// hidden while waiting. Once the scene may activate, the object pools are reset.
        /// </summary>
        IEnumerator WaitForAnimationFallAndFadeInCompleted()
        {
            if (Debug.instance.FORCE_ACTIVATE_GAME_OVER_MENU)
            {
                _async.allowSceneActivation = false;
                CanvasMenuManager.instance.ShowGameOverMenu();
            }

            // Continues as soon as either flag is set.
            while (!animFallCompleted && !animFadeInCompleted)
            {
                Challenge.instance.canvasGroup.alpha = 0;
                yield return null;
            }

            AAUtils.SetFrameRate();

            // An async load with activation held stops reporting progress at 0.9, so 0.9 means
            // ready to activate.
            while (true)
            {
                if(this._async.progress >= 0.9f)
                {
                    break;
                }
                Challenge.instance.canvasGroup.alpha = 0;
                yield return null;
            }

            ResetDecorPosition();

            if (Debug.instance.FORCE_ACTIVATE_GAME_OVER_MENU)
            {
                _async.allowSceneActivation = false;
            }
            else
            {
                // Activation is allowed here, with preferences saved and tweens killed before the
                // scene switches.
                _async.allowSceneActivation = true;

                PlayerPrefs.Save();
                DOTween.KillAll();
            }

            if(Debug.instance.FORCE_POSITIVE_DEATH)
            {
                CameraPlay.RainDrop_OFF();
            }

            // In the forced-menu case this waits until other code allows activation.
            while (!_async.allowSceneActivation)
            {
                yield return null;
            }

            PoolManager.instance.Reset();

        }
        #endregion

        /// <summary>
        /// Adds to the endless score and shows it. Points are ignored after game over, in race mode
        /// and during a challenge.
        /// </summary>
        public void AddPoint(int _point)
        {
            if (isGameOver) return;

            if (GlobalVariable.isRaceMode) return;

            if (Challenge.instance.currentChallengeLevel.isNull())
            {
                point += _point;
                CanvasMenuManager.instance.pointText.SetText(point.ToString());
            }
        }

        /// <summary>
        /// The game-over guard applies only here. ForceAdd1Diamond counts even after the run ended,
        /// as the success rewards do.
        /// </summary>
        public void Add1Diamond()
        {
            if (isGameOver) return;

            ForceAdd1Diamond();
        }
        /// <summary>
        /// Raises the diamond event, updates the label and saves the new total every time.
        /// </summary>
        public void ForceAdd1Diamond()
        {
            diamond += 1;
            ListenerManager.onDiamiond.Invoke(diamond, true);
            CanvasMenuManager.instance.diamondText.SetText(diamond.ToString());
            Util.SetDiamond(diamond);
        }

        Platform tempPlatform;
        Platform lastSpawnPlatform;
        /// <summary>
        /// Spawns the platform the player starts on. It runs the same placement as SpawnPlatform,
        /// so the height and counters advance, then moves the platform to the origin. Its spike is
        /// disabled, and no side platform or flag is added.
        /// </summary>
        private Platform SpawnPlatform_First()
        {
            tempPlatform = PoolManager.instance.GetPlatform(this);
            tempPlatform.lastSpawnPlatform = this.lastSpawnPlatform;
            tempPlatform.activateSpkike = false;
            tempPlatform.gameObject.SetActive(true);
            tempPlatform.spike.gameObject.SetActive(false);
            tempPlatform.spike.m_collider.enabled = false;
            tempPlatform.spike.gameObject.SetActive(false);
            tempPlatform.SetMaterial(plateformMaterial);

            listPlatform.Enqueue(tempPlatform);

            formulaHelper.spawnPlatformCount++;

            // x comes from FormulaHelper, y is the current spawn height, and z is 5 times the
            // spawn count.
            tempPlatform.transform.position = new Vector3(formulaHelper.GetPosXmax(listPlatform, tempPlatform, positionY, GlobalVariable.platformCount), positionY, formulaHelper.spawnPlatformCount * 5);
            positionY += formulaHelper.GetPositionYMove(GlobalVariable.platformCount, positionY);

            GlobalVariable.platformCount++;

            tempPlatform.Init();

            // The computed placement is overridden so the start platform sits under the player's
            // origin.
            tempPlatform.transform.position = Vector3.zero;
            lastSpawnPlatform = tempPlatform;
            return tempPlatform;
        }
        /// <summary>
        /// Takes a pooled platform, disables its spike and queues it at the next spawn position. It
        /// returns null without spawning once the race or level cap is reached. The platform that
        /// reaches the cap gets the finish flag. Otherwise race mode always adds a side platform,
        /// and endless mode adds them in stretches when multiple roads are enabled.
        /// </summary>
        private Platform SpawnPlatform()
        {
            // ARRETER SI LE NOMBRE DE PLATEFORMES EST ATTEINT
            if (GlobalVariable.isRaceMode || !GlobalVariable.isRaceMode && Debug.instance.FORCE_LEVELS)
            {
                // In race or level mode nothing spawns once the count equals the platform limit.
                if (formulaHelper.spawnPlatformCount == GlobalVariable.GetNumberOfPlatformRaceMode())
                {
                    return null;
                }
            }

            // The pooled platform is reset before use: no side-platform link, no spike, and the
            // base material.
            tempPlatform = PoolManager.instance.GetPlatform(this);
            tempPlatform.racePlatformLinked = null;
            tempPlatform.lastSpawnPlatform = this.lastSpawnPlatform;
            tempPlatform.activateSpkike = false;
            tempPlatform.gameObject.SetActive(true);
            tempPlatform.spike.gameObject.SetActive(false);
            tempPlatform.spike.m_collider.enabled = false;
            tempPlatform.SetMaterial(plateformMaterial);

            listPlatform.Enqueue(tempPlatform);

            formulaHelper.spawnPlatformCount++;

            // Each new platform is 5 units further in z than the previous one, and positionY then
            // rises by the formula's step for the next spawn.
            tempPlatform.transform.position = new Vector3(formulaHelper.GetPosXmax(listPlatform, tempPlatform, positionY, GlobalVariable.platformCount), positionY, formulaHelper.spawnPlatformCount * 5);
            positionY += formulaHelper.GetPositionYMove(GlobalVariable.platformCount, positionY);

            GlobalVariable.platformCount++;

            tempPlatform.Init();

            lastSpawnPlatform = tempPlatform;

            if (GlobalVariable.isRaceMode)
            {
                // Reaching the limit exactly marks the finish platform, which GameOverRace and
                // ContinueSuccessLogic look for.
                if (formulaHelper.spawnPlatformCount == GlobalVariable.GetNumberOfPlatformRaceMode())
                {
                    lastSpawnPlatform.ActivateFlag();
                }
                else if (GlobalVariable.isRaceMode)
                {
                    SpawnPlatformMultiple();
                }
            }
            else
            {
                // The finish flag is checked in endless mode as well.
                if (formulaHelper.spawnPlatformCount == GlobalVariable.GetNumberOfPlatformRaceMode())
                {
                    lastSpawnPlatform.ActivateFlag();
                }
                else if(Debug.instance.FORCE_MULTIPLE_ROAD_ENDLESS_MODE)
                {
                    // Countdown for side platforms. With, for example, a countdown of 60 and a
                    // limit of 20, values 59 to 21 spawn single platforms and values 20 to 0 add
                    // side platforms, 21 of them. At 0 the countdown reloads, so the cycle repeats
                    // every 60 spawns.
                    waitCountMultiplePatformEndlessMode--;

                    if (waitCountMultiplePatformEndlessMode <= LIMIT_waitCountMultiplePatformEndlessMode)
                    {
                        SpawnPlatformMultiple();
                    }

                    if(waitCountMultiplePatformEndlessMode <= 0)
                    {
                        InitNumOfPlatforMultipleEndlessMode();
                    }
                }
            }


            return tempPlatform;
        }

        Platform tempPlatformRace;
        Platform lastSpawnPlatformRace;
        int num = 0;
        /// <summary>
        /// Adds a side platform next to the last spawned one, linked through racePlatformLinked. It
        /// is not queued in listPlatform, so PlayerMove never targets it directly; only ground
        /// checks and collisions meet it.
        /// </summary>
        private void SpawnPlatformMultiple()
        {
            tempPlatformRace = PoolManager.instance.GetPlatform(this);
            tempPlatformRace.racePlatformLinked = null;
            tempPlatformRace.lastSpawnPlatform = tempPlatformRace;
            tempPlatformRace.activateSpkike = false;
            tempPlatformRace.gameObject.SetActive(true);
            tempPlatformRace.spike.gameObject.SetActive(false);
            tempPlatformRace.spike.m_collider.enabled = false;
            tempPlatformRace.SetMaterial(plateformMaterial);

            // It starts at the main platform's position and then shifts sideways.
            tempPlatformRace.transform.position = lastSpawnPlatform.transform.position;

            // Offset 4–6 units: to the right while platformCount mod 40 is below 20, to the left
            // otherwise. At count 25, 25 mod 40 = 25, so it goes left.
            tempPlatformRace.transform.position += (GlobalVariable.platformCount % 40 < 20 ? 1 : -1) * Vector3.right * UnityEngine.Random.Range(4f, 6f);

            tempPlatformRace.Init();

            lastSpawnPlatformRace = tempPlatformRace;

            // Linking lets ContinueSuccessLogic hide the side platform when fever mode ends.
            lastSpawnPlatform.racePlatformLinked = tempPlatformRace;
        }

        public int lastPositionXPlatformRace = 0;

        #region DESTROY
        
        /// <summary>
        /// Listeners are removed on destroy, disable and quit, as well as from GameOver and
        /// SuccessChallenge, so removal may run more than once.
        /// </summary>
        private void OnDestroy()
        {
            DODestroyStuff();
        }

        private void OnDisable()
        {
            DODestroyStuff();
        }

        private void OnApplicationQuit()
        {
            DODestroyStuff();
        }

        /// <summary>
        /// Removes the touch handlers, the ListenerManager events and the challenge listeners. Any
        /// exception is caught and ignored, so teardown never throws.
        /// </summary>
        private void DODestroyStuff()
        {
            try
            {
                UnsuscribeEasyTouch();
                Unsusbcribe();

                if (Challenge.instance != null)
                {
                    Challenge.instance.RemoveAllListener();
                }
            }catch(Exception e)
            {

            }
        }
        #endregion

    }
}
