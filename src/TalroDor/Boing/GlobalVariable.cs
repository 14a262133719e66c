using System.Collections.Generic;
using UnityEngine;

namespace TalroDor.Boing
{
    /// <summary>
    /// State shared across the game: the run's platforms and bounce speed, the mode, and the saved levels.
    /// </summary>
    public static class GlobalVariable
    {
        private const float startSpeedBounceInSeconds = .4f;

        public static bool isRaceMode;
        public static bool isFeverMode;
        public static Queue<Platform> listPlatform = new Queue<Platform>();
        public static int platformCount;
        public static int perfectCombo;
        public static float currentSpeedBounceInSeconds = startSpeedBounceInSeconds;
        public static float maxSpeedBounceInSeconds = .2f;
        public static int waitCountMultiplePatformEndlessMode = 30;
        public static int LIMIT_waitCountMultiplePatformEndlessMode = 10;

        public static float ratioSpeed => currentSpeedBounceInSeconds / startSpeedBounceInSeconds;

        public static int RACE_LEVEL
        {
            get => PlayerPrefs.GetInt("RACE_LEVEL", 1);
            set => PlayerPrefs.SetInt("RACE_LEVEL", value);
        }

        public static int ENDLESS_LEVEL
        {
            get => PlayerPrefs.GetInt("ENDLESS_LEVEL", 1);
            set
            {
                SetLevelEndlessWithoutNotif(value);
                ListenerManager.onEndlessLevelChanged.Invoke(value);
            }
        }

        public static void SetLevelEndlessWithoutNotif(int level)
        {
            PlayerPrefs.SetInt("ENDLESS_LEVEL", level);
        }

        /// <summary>
        /// The platforms of a race or of a level: 20 at level 1, 5 more a level; -1 in the endless run,
        /// which has no end.
        /// </summary>
        public static int GetNumberOfPlatformRaceMode()
        {
            if (isRaceMode) return 15 + 5 * RACE_LEVEL;
            if (Debug.instance.FORCE_LEVELS) return 15 + 5 * ENDLESS_LEVEL;
            return -1;
        }

        public static float distZEnd => GetNumberOfPlatformRaceMode() * 5f;

        public static void Reset()
        {
            listPlatform = new Queue<Platform>();
            platformCount = 0;
            perfectCombo = 0;
            isFeverMode = false;
            currentSpeedBounceInSeconds = startSpeedBounceInSeconds;
        }
    }
}
