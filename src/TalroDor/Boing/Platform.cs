/*
 * Init readies a platform for reuse: it stops the platform's old tweens, restores the cube's
 * scale, and hides the flag and every item. For an ordinary platform from the fifth on, it then
 * advances four counters kept on GameManager and lets them pick at most one item. Update hides the
 * platform once it falls ten units behind the player, which frees it for PoolManager.Get, and
 * reports the despawn through ListenerManager. OnPlayerBounce turns a landing into combo and
 * points, or takes the perfect target or the scale pickup. DOPerfectEffect shows a score text
 * taken from PoolManager's pool.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace TalroDor.Boing
{
    /// <summary>
    /// A pooled platform. Init decides, from GameManager's counters, what it carries; once the player has
    /// passed it, it goes back to the pool.
    /// </summary>
    public class Platform : MonoBehaviour
    {
        /// <summary>
        /// Distance along z behind the player at which Update hides the platform; with the player
        /// at z 50, platforms at z 40 or less are hidden.
        /// </summary>
        private const float despawnDistance = 10f;

        public Spike spike;
        public Transform cube;
        public MeshRenderer meshRenderer;
        /// <summary>
        /// The scale Init puts back on the cube; FormulaHelper.IncreaseScale widens the cube from
        /// it.
        /// </summary>
        public Vector3 defaultScale;
        public GameObject flag;
        public GameObject diamond;
        public GameObject bonus;
        public SpritePerfect spritePerfect;
        public GameObject spritePerfectEffect;
        public GameObject particleEffectScaleToPick;
        public Platform racePlatformLinked;
        /// <summary>
        /// The platform spawned before this one; FormulaHelper.GetPosXmax steps the new platform's
        /// x away from this platform's x.
        /// </summary>
        public Platform lastSpawnPlatform;
        /// <summary>
        /// Set together with the spike's activation and cleared by DisableAllEffects.
        /// </summary>
        public bool activateSpkike;

        /// <summary>
        /// A side platform is its own lastSpawnPlatform (GameManager.SpawnPlatformMultiple): it carries
        /// nothing and its despawn asks for no new platform.
        /// </summary>
        private bool isSidePlatform => lastSpawnPlatform == this;

        void Update()
        {
            // Runs every frame against Player.instance, so a player must exist whenever a platform
            // is active.
            if (transform.position.z > Player.instance.transform.position.z - despawnDistance) return;
            // The platform is already inactive when the listeners run, so PoolManager.Get can hand
            // it out again from inside them.
            gameObject.SetActive(false);
            if (!isSidePlatform)
            {
                ListenerManager.onDespawPlatform.Invoke(this);
            }
        }

        public void Init()
        {
            // Kills the side-to-side loop and any scale tween left from the platform's last use;
            // otherwise they would keep running on the reused platform.
            transform.DOKill();
            cube.DOKill();
            cube.localScale = defaultScale;
            flag.SetActive(false);
            DisableAllEffects();
            // Side platforms and platforms placed while platformCount is under 5 get no item and
            // leave GameManager's counters untouched.
            if (isSidePlatform || GlobalVariable.platformCount < 5) return;

            GameManager gm = FindObjectOfType<GameManager>();
            // All four counters advance even when another item takes the platform, so a due item
            // is only put off. For example, diamondCount reaching 5 on a spike platform still
            // gives a diamond on the next platform that nothing outranks.
            gm.notMovingPlatformCount++;
            gm.diamondCount++;
            gm.scaleParticleCount++;
            gm.spikeCount++;

            // At most one item per platform, in priority order: spike, bonus, diamond, scale
            // pickup, perfect target. If spikeCount is 0 at platformCount 5, it reaches 6 at
            // platformCount 10, which fails the test for being over 10, so the first spike comes
            // at platformCount 11.
            if (gm.spikeCount >= 6 && GlobalVariable.platformCount > 10)
            {
                gm.spikeCount = 0;
                activateSpkike = true;
                spike.gameObject.SetActive(true);
            }
            else if (GlobalVariable.platformCount % 40 == 0 && !GlobalVariable.isRaceMode && !GlobalVariable.isFeverMode)
            {
                // The bonus resets no counter; it appears on every 40th platformCount in an
                // endless run outside fever, unless a spike is due.
                bonus.SetActive(true);
            }
            else if (gm.diamondCount >= 4)
            {
                gm.diamondCount = 0;
                // A diamond appears every fourth counted platform, unless an item higher in the
                // order takes that platform.
                diamond.SetActive(true);
            }
            else if (gm.scaleParticleCount >= 15)
            {
                gm.scaleParticleCount = 0;
                particleEffectScaleToPick.SetActive(true);
            }
            else if (GlobalVariable.platformCount - gm.lastNumberPlatformSpritePerfect >= 3)
            {
                // Counts from the platform number rather than a counter; a perfect target at
                // platformCount 20 makes 23 the next eligible platform.
                gm.lastNumberPlatformSpritePerfect = GlobalVariable.platformCount;
                spritePerfect.gameObject.SetActive(true);
            }

            // Endless platforms past the 20th move side to side, one in ten.
            if (gm.notMovingPlatformCount >= 10 && GlobalVariable.platformCount > 20 && !GlobalVariable.isRaceMode)
            {
                gm.notMovingPlatformCount = 0;
                // Swings between x and x + 2 forever, since the loop count is -1, until Init or
                // ActivateFlag kills tweens on the transform. The move is decided apart from the
                // item chain, so a moving platform can carry an item.
                transform.DOMoveX(transform.position.x + 2f, 1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            }
        }

        public void SetMaterial(Material material)
        {
            // sharedMaterial swaps the asset itself instead of creating a per-renderer copy, as
            // Unity's material property would.
            meshRenderer.sharedMaterial = material;
        }

        public Material GetMaterial()
        {
            return meshRenderer.sharedMaterial;
        }

        /// <summary>
        /// The player landed on this platform at point. A perfect landing counts the perfect combo in its
        /// points; a landing next to the perfect target or on the scale pickup takes it.
        /// </summary>
        public void OnPlayerBounce(Vector3 point, bool isPerfect)
        {
            // A non-perfect landing within distancePerfectSprite of the target's x takes the
            // target and returns at once, so no point is added and the combo is left as it was.
            if (!isPerfect && spritePerfect.gameObject.activeSelf && Mathf.Abs(point.x - spritePerfect.transform.position.x) < GameManager.distancePerfectSprite)
            {
                spritePerfect.OnSuccess(point);
                return;
            }

            if (isPerfect)
            {
                GlobalVariable.perfectCombo++;
            }
            else if (!Debug.instance.KEEP_COMBO_COUNT)
            {
                GlobalVariable.perfectCombo = 0;
            }
            // A perfect landing scores one plus the new combo; with a combo of 2, the next perfect
            // landing makes it 3 and scores 4. With KEEP_COMBO_COUNT set, a plain landing keeps
            // the combo but scores only 1.
            ListenerManager.onAddPoint.Invoke(isPerfect ? 1 + GlobalVariable.perfectCombo : 1);

            // Checked after scoring, so both perfect and plain landings near the pickup can take
            // it.
            if (particleEffectScaleToPick.activeSelf && Mathf.Abs(point.x - particleEffectScaleToPick.transform.position.x) < GameManager.distancePerfectScale)
            {
                particleEffectScaleToPick.SetActive(false);
                ListenerManager.onPerfectScale.Invoke(true);
                ListenerManager.onPerfectSuccess.Invoke(PerfectSuccessType.SCALE);
            }
        }

        /// <summary>
        /// Pops the score above the platform.
        /// </summary>
        public void DOPerfectEffect(int point)
        {
            // The text goes back to the pool when OnComplete hides it; meanwhile it rises from one
            // to two units above the platform's y at the time of the call.
            TextMeshPro score = PoolManager.instance.GetScoreText();
            score.transform.position = transform.position + Vector3.up;
            score.SetText(point.ToString());
            score.gameObject.SetActive(true);
            score.transform.DOMoveY(transform.position.y + 2f, .5f).OnComplete(delegate { score.gameObject.SetActive(false); });
        }

        /// <summary>
        /// Clears any item and stops a side-to-side move, so the flag stands still; tweens on the
        /// cube are left running.
        /// </summary>
        public void ActivateFlag()
        {
            DisableAllEffects();
            transform.DOKill();
            flag.SetActive(true);
        }

        /// <summary>
        /// Also called from Init, so a reused platform starts bare.
        /// </summary>
        public void DisableAllEffects()
        {
            activateSpkike = false;
            spike.gameObject.SetActive(false);
            diamond.SetActive(false);
            bonus.SetActive(false);
            spritePerfect.gameObject.SetActive(false);
            spritePerfectEffect.SetActive(false);
            particleEffectScaleToPick.SetActive(false);
        }
    }
}
