using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace TalroDor.Boing
{
    /// <summary>
    /// The layout and pace of a run: where the next platform goes, how fast the bounce is, how wide the
    /// coming platforms are.
    /// </summary>
    public class FormulaHelper : MonoBehaviour
    {
        private const float slowestSpeedBounceInSeconds = .4f;
        private const float fastestRunSpeedBounceInSeconds = .25f;

        public static int numberOfPlay;
        public int spawnPlatformCount;
        /// <summary>
        /// The bounce the race boost stands in for while it runs, else 0.
        /// </summary>
        public float speedBeforeBoost;

        private GameManager gameManager;
        private Tween speedTween;

        void Awake()
        {
            gameManager = GetComponent<GameManager>();
        }

        /// <summary>
        /// The first ten platforms stand in a line; after them each one steps aside from the last, by up
        /// to one unit more every ten platforms, three at most.
        /// </summary>
        public float GetPosXmax(Queue<Platform> queue, Platform platform, float positionY, int platformCount)
        {
            if (platformCount < 10 || platform.lastSpawnPlatform == null) return 0f;
            float max = Mathf.Min(platformCount / 10, 3);
            return platform.lastSpawnPlatform.transform.position.x + Random.Range(-max, max);
        }

        /// <summary>
        /// After ten flat platforms the road climbs ten steps then falls ten; the orthographic challenge
        /// camera (adjustYOrtho -50) flattens the steps by half.
        /// </summary>
        public float GetPositionYMove(int platformCount, float positionY)
        {
            if (platformCount < 10) return 0f;
            gameManager.upDownCount = gameManager.upDownCount >= 10 ? -10 : gameManager.upDownCount + 1;
            float step = gameManager.upDownCount > 0 ? .5f : -.5f;
            return step * (100 + gameManager.adjustYOrtho) / 100f;
        }

        /// <summary>
        /// The bounce quickens over the run, to its fastest in a minute.
        /// </summary>
        public void DOTweenBounceSpeed()
        {
            speedTween?.Kill();
            speedBeforeBoost = 0;
            speedTween = DOTween.To(() => GlobalVariable.currentSpeedBounceInSeconds, x => GlobalVariable.currentSpeedBounceInSeconds = x, fastestRunSpeedBounceInSeconds, 60f).SetEase(Ease.Linear);
        }

        public void UpgradeSpeedBounceWithContinue()
        {
            GlobalVariable.currentSpeedBounceInSeconds = Mathf.Min(GlobalVariable.currentSpeedBounceInSeconds + .1f, slowestSpeedBounceInSeconds);
            DOTweenBounceSpeed();
        }

        /// <summary>
        /// A race boost: the fastest bounce for two seconds.
        /// </summary>
        public void DOTweenBounceSpeed_RaceMode()
        {
            speedTween?.Kill();
            speedBeforeBoost = GlobalVariable.currentSpeedBounceInSeconds;
            GlobalVariable.currentSpeedBounceInSeconds = GlobalVariable.maxSpeedBounceInSeconds;
            speedTween = DOVirtual.DelayedCall(2f, delegate
            {
                GlobalVariable.currentSpeedBounceInSeconds = speedBeforeBoost;
                DOTweenBounceSpeed();
            }, false);
        }

        /// <summary>
        /// The next five platforms ahead of the player widen by half and flash the jump effect.
        /// </summary>
        public void IncreaseScale(Queue<Platform> queue, Vector3 playerPosition, Material platformMaterial, Material jumpEffectMaterial)
        {
            int count = 0;
            foreach (Platform p in queue)
            {
                if (p.transform.position.z <= playerPosition.z) continue;
                if (count++ == 5) break;
                p.cube.DOScale(new Vector3(p.defaultScale.x * 1.5f, p.defaultScale.y, p.defaultScale.z), .3f);
                p.SetMaterial(jumpEffectMaterial);
                DOVirtual.DelayedCall(.3f, delegate { p.SetMaterial(platformMaterial); }, false);
            }
        }
    }
}
