/*
 * Awake turns each non-blank row under the table's header into a ChallengeLevel and clones
 * levelButton once per level, each clone selecting its level by index. Select makes a level
 * current and resets its count. From Start on, point, diamond and perfect events feed Count, which
 * counts only the event kind that matches the current level. Reaching the target stores a solved
 * flag for that level index in PlayerPrefs and tells the GameManager whether the level was solved
 * before. A game over while a level is current goes to GameOverChallenge instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalroDor.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TalroDor.Boing.Challenges
{
    /// <summary>
    /// The challenge list, built from the Challenges table in Resources, and the challenge being played:
    /// its progress on the challenge HUD, its success and its failure.
    /// </summary>
    public class Challenge : MonoBehaviour
    {
        public static Challenge instance;

        public ChallengeLevel currentChallengeLevel;
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI progressText;
        public GameObject list;
        public Button levelButton;

        private List<ChallengeLevel> levels;
        private int currentIndex;
        private int progress;

        public bool IsOpen => list.activeSelf;

        void Awake()
        {
            instance = this;
            // Columns are type;camera;game type;target, with each enum column given by its member
            // name, so the row DIAMONDS;CAMERA_ORTHO;SLOW;15 gives a diamond challenge with target
            // 15. Trim also drops a trailing \r. An unknown name or a non-number makes Enum.Parse
            // or int.Parse throw, which stops Awake.
            levels = Resources.Load<TextAsset>("Challenges").text.Split('\n').Skip(1).Where(l => l.Trim().Length > 0)
                .Select(l => l.Trim().Split(';'))
                .Select(c => new ChallengeLevel
                {
                    challengeType = (CHALLENGE_TYPE)Enum.Parse(typeof(CHALLENGE_TYPE), c[0]),
                    challengeCamera = (CHALLENGE_CAMERA)Enum.Parse(typeof(CHALLENGE_CAMERA), c[1]),
                    gameType = (GAME_TYPE)Enum.Parse(typeof(GAME_TYPE), c[2]),
                    target = int.Parse(c[3])
                }).ToList();
            for (int i = 0; i < levels.Count; i++)
            {
                // A copy made on each pass, so each click delegate keeps its own index instead of
                // sharing the loop variable.
                int index = i;
                Button button = Instantiate(levelButton);
                // Names run upward from Challenge1, one past the index, so a level can be reached
                // by name.
                button.name = "Challenge" + (i + 1);
                button.transform.SetParent(list.transform, false);
                button.GetComponentInChildren<TextMeshProUGUI>(true).SetText($"{levels[i].challengeType} {levels[i].target}");
                button.onClick.AddListener(delegate { Select(index); });
                button.gameObject.SetActive(true);
            }
        }

        void Start()
        {
            // RemoveAllListener takes these same four listeners off the shared static events.
            ListenerManager.onAddPoint.AddListener(OnAddPoint);
            ListenerManager.onAdd1Diamond.AddListener(OnAdd1Diamond);
            ListenerManager.onPerfectSuccess.AddListener(OnPerfectSuccess);
            ListenerManager.onGameOver.AddListener(OnGameOver);
        }

        public void Open()
        {
            list.SetActive(true);
        }

        public void Close()
        {
            list.SetActive(false);
        }

        public void Select(int index)
        {
            Close();
            // The index keys the solved flag in Count, so it must stay the level's position in the
            // table.
            currentIndex = index;
            currentChallengeLevel = levels[index];
            progress = 0;
            canvasGroup.alpha = 1;
            progressText.SetText($"0 / {currentChallengeLevel.target}");
            CanvasMenuManager.instance.challengeType.SetText(currentChallengeLevel.challengeType.ToString());
            CanvasMenuManager.instance.challengeTarget.SetText(currentChallengeLevel.target.ToString());
            ListenerManager.onSelectChallenge.Invoke(currentChallengeLevel);
            ListenerManager.onClickedChallengeCameraType.Invoke(currentChallengeLevel.challengeCamera);
        }

        public void RemoveAllListener()
        {
            ListenerManager.onAddPoint.RemoveListener(OnAddPoint);
            ListenerManager.onAdd1Diamond.RemoveListener(OnAdd1Diamond);
            ListenerManager.onPerfectSuccess.RemoveListener(OnPerfectSuccess);
            ListenerManager.onGameOver.RemoveListener(OnGameOver);
        }

        private void OnAddPoint(int point)
        {
            Count(CHALLENGE_TYPE.PLATFORMS);
        }

        private void OnAdd1Diamond()
        {
            Count(CHALLENGE_TYPE.DIAMONDS);
        }

        private void OnPerfectSuccess(PerfectSuccessType type)
        {
            if (type == PerfectSuccessType.SUCCESS) Count(CHALLENGE_TYPE.PERFECTS);
        }

        private void Count(CHALLENGE_TYPE type)
        {
            if (currentChallengeLevel.isNull() || currentChallengeLevel.challengeType != type) return;
            progress++;
            progressText.SetText($"{progress} / {currentChallengeLevel.target}");
            // With target 3, the third matching event shows 3 / 3 and passes this check.
            if (progress < currentChallengeLevel.target) return;

            string key = "CHALLENGE_SOLVED_" + currentIndex;
            // The flag is read before the write, so it tells whether an earlier run solved this
            // level.
            bool isAlreadySolved = PlayerPrefs.GetInt(key, 0) == 1;
            PlayerPrefs.SetInt(key, 1);
            FindObjectOfType<GameManager>().SuccessChallenge(isAlreadySolved);
        }

        private void OnGameOver()
        {
            if (!currentChallengeLevel.isNull()) FindObjectOfType<GameManager>().GameOverChallenge();
        }
    }
}
