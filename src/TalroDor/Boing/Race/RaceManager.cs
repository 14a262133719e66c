/*
 * Keeps the race and endless HUD labels in step with the current mode and level, and hands out
 * character skins in rotation. Awake shuffles the skin list. Start waits for ListenerManager,
 * applies the saved mode, subscribes to mode, game-start, scene, shop-close, challenge and
 * endless-level events, and refreshes. Most handlers rerun Refresh or OnClickedRacedMode. A
 * current challenge level deactivates the object, and Debug FORCE_LEVELS with no challenge forces
 * level 1 and shows "LEVEL n" in endless play.
 */
#region using

using System.Collections;
using System.Collections.Generic;
using TalroDor.Boing.Challenges;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Random = UnityEngine.Random;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

#endregion
namespace TalroDor.Boing.Race
{
    public class RaceManager : MonoBehaviour
    {
        public ProgressionRace progressionRace = null;
        private float distZEnd { get => GlobalVariable.distZEnd; }
        public static RaceManager instance = null;
        public RectTransform raceProgression = null;
        public TextMeshProUGUI textMeshProUGUINumRace = null;
        public TextMeshProUGUI textMeshProUGUINumberOfRacers = null;
        public TextMeshProUGUI textMeshProUGUIENDLESS = null;
        public TextMeshProUGUI textMeshInGame = null;
        public CanvasGroup canvasGroup = null;
        /// <summary>
        /// Resource paths of character prefabs, filled by GetAllSkinName and consumed in rotation
        /// by GetSkinPath.
        /// </summary>
        public List<string> allSkins;
        public int levelRace;
        string skinPath;
        public int numOfBotsToSpawn;

        void Awake()
        {
            instance = this;
            Util.Shuffle(allSkins);
        }

        [ContextMenu("GetAllSkinName")]
        public void GetAllSkinName()
        {
            // Each stored path keeps the "_Characters/" prefix, so it is a full path relative to a
            // Resources folder.
            var characters = Resources.LoadAll("_Characters/");
            allSkins = new List<string>();
            foreach (var c in characters)
            {
                allSkins.Add("_Characters/" + c.name);
                
            }

        }

        /// <summary>
        /// Round-robin pick: with [A, B, C] it returns A and leaves [B, C, A], so skins repeat only
        /// after the whole list is used. An empty list throws on the index.
        /// </summary>
        public string GetSkinPath()
        {
            skinPath = allSkins[0];
            allSkins.RemoveAt(0);
            allSkins.Add(skinPath);
            return skinPath;
        }

        IEnumerator Start()
        {
            // Polls once per frame, so no subscription is made until ListenerManager.instance is
            // set.
            while (ListenerManager.instance == null)
                yield return null;
            ListenerManager.onClickedChallengeCameraType.AddListener(OnClickedChallengeCamera);
            ListenerManager.onSelectChallenge.AddListener(OnSelectChallenge);
            ListenerManager.onCloseShop.AddListener(Refresh);

            // Applied before the mode listener is added, so labels match the saved mode from the
            // first frame.
            OnClickedRacedMode(GlobalVariable.isRaceMode);
            textMeshInGame.gameObject.SetActive(false);
            ListenerManager.onRaceModeClicked.AddListener(OnClickedRacedMode);
            ListenerManager.onGameStart.AddListener(OnGameStart);
            ListenerManager.onSceneLoaded.AddListener(OnSceneLoaded);
            // Loading and loaded both run the same refresh sequence.
            ListenerManager.onSceneLoading.AddListener(OnSceneLoaded);
            ListenerManager.onEndlessLevelChanged.AddListener(OnEndlessLevelChanged);
            Refresh();
        }

        void OnEndlessLevelChanged(int levelEndless)
        {
            if (Debug.instance.FORCE_LEVELS && Challenge.instance.currentChallengeLevel.isNull())
                textMeshInGame.SetText("LEVEL "+levelEndless);

        }

        void OnEnable()
        {
            Refresh();
        }

        void OnDisable()
        {
            print("-------on disable-----");
        }

        void OnClickedChallengeCamera(CHALLENGE_CAMERA _CHALLENGE_CAMERA)
        {
            return;
        }

        void OnSelectChallenge(ChallengeLevel _ChallengeLevel)
        {
            // Any challenge type other than NONE hides this HUD.
            gameObject.SetActive(_ChallengeLevel.challengeType == CHALLENGE_TYPE.NONE);
        }

        void OnSceneLoaded()
        {
            // The first Refresh computes numOfBotsToSpawn for the player count; the second
            // re-hides and resets the in-game label after OnClickedRacedMode rewrites it.
            Refresh();
            OnClickedRacedMode(GlobalVariable.isRaceMode);
            Refresh();
        }

        public void Refresh()
        {
            if (Challenge.instance != null)
            {
                // Returning here skips the level update, so levelRace and numOfBotsToSpawn keep
                // their previous values.
                if (!Challenge.instance.currentChallengeLevel.isNull())
                {
                    gameObject.SetActive(false);
                    return;
                }
            }

            if (Debug.instance != null && Debug.instance.FORCE_LEVELS && Challenge.instance.currentChallengeLevel.isNull())
                levelRace = 1;
            else
                levelRace = GlobalVariable.RACE_LEVEL;

            // Truncates toward zero: level 1 gives 2.5, so 2 bots; level 4 gives 7.
            numOfBotsToSpawn = (int)(levelRace * 1.5f + 1);

            textMeshInGame.gameObject.SetActive(false);

            // Without a Debug instance the in-game label keeps its old text.
            if (Debug.instance == null)
                return;

            if (Debug.instance.FORCE_LEVELS && Challenge.instance.currentChallengeLevel.isNull())
            {
                if (GlobalVariable.isRaceMode)
                    textMeshInGame.SetText(textMeshProUGUINumRace.text);
                else
                    textMeshInGame.SetText("LEVEL "+GlobalVariable.ENDLESS_LEVEL);
            }
            else
                textMeshInGame.SetText(textMeshProUGUINumRace.text);
            
        }

        void OnGameStart()
        {

            // Recomputes the level before the in-game label is shown in forced-level mode.
            if (Debug.instance.FORCE_LEVELS && Challenge.instance.currentChallengeLevel.isNull())
                Refresh();
            if (GlobalVariable.isRaceMode)
            {
                textMeshInGame.gameObject.SetActive(true);
                textMeshInGame.SetText(textMeshProUGUINumRace.text);
            }
            else
            {
                if (Debug.instance.FORCE_LEVELS && Challenge.instance.currentChallengeLevel.isNull())
                {
                    textMeshInGame.gameObject.SetActive(true);
                    textMeshInGame.SetText("LEVEL "+GlobalVariable.ENDLESS_LEVEL);
                }
                else
                {
                    // Normal endless play shows no in-game label.
                    textMeshInGame.gameObject.SetActive(false);
                }
            }


        }

        public void OnClickedRacedMode(bool isRaceMode)
        {
            // Hidden on every mode change; only OnGameStart shows it.
            textMeshInGame.gameObject.SetActive(false);

            textMeshProUGUINumRace.gameObject.SetActive(isRaceMode);
            textMeshProUGUINumberOfRacers.gameObject.SetActive(isRaceMode);
            textMeshProUGUIENDLESS.gameObject.SetActive(!isRaceMode);

            textMeshProUGUIENDLESS.SetText("LEVEL "+GlobalVariable.ENDLESS_LEVEL);
            if (isRaceMode)
            {
                textMeshProUGUINumRace.SetText("RACE " + GlobalVariable.RACE_LEVEL);
                textMeshInGame.SetText("RACE " + GlobalVariable.RACE_LEVEL);
            }
            else
            {
                if (Debug.instance.FORCE_LEVELS && Challenge.instance.currentChallengeLevel.isNull())
                    textMeshInGame.SetText("LEVEL " + GlobalVariable.ENDLESS_LEVEL);
            }

            // Adds one for the player, so 2 bots show "3 players". The bot count comes from the
            // last Refresh.
            textMeshProUGUINumberOfRacers.SetText((numOfBotsToSpawn+1) + " players");

            // The progression bar stays visible in forced endless play as well as in race mode.
            if (Debug.instance.FORCE_LEVELS && Challenge.instance.currentChallengeLevel.isNull())
                raceProgression.gameObject.SetActive(true);
            else
                raceProgression.gameObject.SetActive(isRaceMode);
        }
    }
}
