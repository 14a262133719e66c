/*
 * Drives the menu screens. When ListenerManager announces the game start, the start menu is
 * swapped for the score. DOStart and OnGameOver fade the curtain out or in and raise
 * ListenerManager's fade events at the start and end of each fade. Their tweens run on unscaled
 * time, so they play even with Time.timeScale at 0. Button handlers pass on to the upgrade, sound,
 * shop, challenge and race-mode code and refresh the upgrade and sound labels afterwards.
 */
using DG.Tweening;
using TalroDor.Boing;
using TalroDor.Boing.Challenges;
using TalroDor.Boing.Sounds;
using TalroDor.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TalroDor.Menu
{
    /// <summary>
    /// The game's screens: the start menu and its buttons, the score and diamonds, the curtain that fades
    /// between runs, and the game-over menu.
    /// </summary>
    public class CanvasMenuManager : MonoBehaviour
    {
        private const float fadeDuration = .5f;

        public static CanvasMenuManager instance;

        public TextMeshProUGUI pointText;
        public TextMeshProUGUI diamondText;
        public TextMeshProUGUI challengeType;
        public TextMeshProUGUI challengeTarget;
        public TextMeshProUGUI upgradeText;
        public TextMeshProUGUI soundText;
        public Button buttonBuyBoAds;
        public Button buttonRestoreNoAds;
        public GameObject tutoAtStart;
        public RectTransform startMenu;
        public CanvasGroup curtain;
        public GameObject gameOverMenu;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            ListenerManager.onGameStart.AddListener(OnGameStart);
            RefreshButtons();
        }

        private void OnGameStart()
        {
            startMenu.gameObject.SetActive(false);
            pointText.gameObject.SetActive(true);
        }

        private void RefreshButtons()
        {
            // The upgrade label shows SOLD OUT or the current price; the sound label shows the
            // state after any toggle.
            upgradeText.SetText(UpgradeManager.instance.sold_out ? "SOLD OUT" : UpgradeManager.instance.price.ToString());
            soundText.SetText(SoundManager.instance.isActivate ? "ON" : "OFF");
        }

        public void PrepareScale()
        {
            // Shrinks the start menu to nothing so that DOStart's scale tween grows it from zero;
            // call this before DOStart.
            startMenu.localScale = Vector3.zero;
        }

        public void DOStart()
        {
            startMenu.gameObject.SetActive(true);
            startMenu.DOScale(1f, .3f).SetUpdate(true);
            ListenerManager.onAnimFadeOutStart.Invoke();
            // onAnimFadeOutEnd fires only once the curtain is fully transparent.
            curtain.DOFade(0f, fadeDuration).SetUpdate(true).OnComplete(ListenerManager.onAnimFadeOutEnd.Invoke);
        }

        public void OnGameOver()
        {
            ListenerManager.onAnimFadeInStart.Invoke();
            curtain.DOFade(1f, fadeDuration).SetUpdate(true).OnComplete(ListenerManager.onAnimFadeInEnd.Invoke);
        }

        public void ShowCrossPromo()
        {
            VoodooSauce.ShowCrossPromo();
        }

        public void ShowGameOverMenu()
        {
            gameOverMenu.SetActive(true);
        }

        public void OnClickRestart()
        {
            // Setting allowSceneActivation on GameManager's pending async load lets that load
            // switch to the new scene.
            FindObjectOfType<GameManager>()._async.allowSceneActivation = true;
        }

        public void OnClickRaceMode()
        {
            // A toggle: pressing it twice returns to the endless run, and each press reports the
            // new state.
            GlobalVariable.isRaceMode = !GlobalVariable.isRaceMode;
            ListenerManager.onRaceModeClicked.Invoke(GlobalVariable.isRaceMode);
        }

        public void OnClickChallenges()
        {
            Challenge.instance.Open();
        }

        public void OnClickShop()
        {
            StoreManager.instance.Open();
        }

        public void OnClickUpgrade()
        {
            UpgradeManager.instance.DoUpgrade();
            RefreshButtons();
        }

        public void OnClickSound()
        {
            SoundManager.instance.isActivate = !SoundManager.instance.isActivate;
            RefreshButtons();
        }
    }
}
