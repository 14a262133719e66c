/*
 * A perfect-landing marker on a Platform. When the player hits its success collider, it fires a
 * heavy haptic, bounces the platform as a perfect, plays an expanding effect and raises the
 * perfect events. It shows the circle outside race mode and the arrow in race mode, and stays
 * visible after a success only in race mode. On each enable it returns to its scene position. Past
 * 50 platforms it may shift sideways.
 */
using DG.Tweening;
using UnityEngine;
using MoreMountains.NiceVibrations;
using UnityEngine.Events;

namespace TalroDor.Boing
{
    public class SpritePerfect : MonoBehaviour
    {        
        public GameObject       spriteCircle;
        public GameObject       spriteArrow;
        public Platform         platformParent;
        public SpriteRenderer   sr;
        
        private GameObject      spritePerfectEffect;

        private float max = 1.4f;
        /// <summary>
        /// Captured in Awake, before any DOMove, so each enable starts from the scene position
        /// rather than piling shifts on top of earlier ones.
        /// </summary>
        private Vector3 authoredPosition;
        
        void Awake()
        {
            authoredPosition = transform.localPosition;
            // Subscribed for the object's whole lifetime (Awake to OnDestroy) rather than per
            // enable, so inactive markers also hear race-mode changes.
            ListenerManager.onRaceModeClicked.AddListener(OnClickedRaceMode);
        }
        
        void OnDestroy()
        {
            ListenerManager.onRaceModeClicked.RemoveListener(OnClickedRaceMode);
        }

        private void OnClickedRaceMode(bool isRaceMode)
        {
            spriteCircle.SetActive(!GlobalVariable.isRaceMode);
            spriteArrow.SetActive(GlobalVariable.isRaceMode);
        }

        public void OnSuccess(Vector3 position)
        {
            MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
            if (platformParent == null)
            {
                platformParent = GetComponentInParent<Platform>();
                if (platformParent == null)
                {
                    return;
                }
            }
            
            platformParent.OnPlayerBounce(position, true);
            
            DOSpritePerfectEffect();

            // The events below fire only once a SpriteRenderer is known. With none on the field or
            // under the effect, the success ends after the bounce and the effect.
            if (sr == null)
            {
                sr = spritePerfectEffect.GetComponentInChildren<SpriteRenderer>();
                if (sr == null)
                {
                    return;
                }
            }

            ListenerManager.onPerfectSuccess.Invoke(PerfectSuccessType.SUCCESS);
            
            ListenerManager.onPerfect.Invoke(position);

            // In normal mode the marker hides after a success. In race mode it stays active.
            if (!GlobalVariable.isRaceMode)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }

        }

        public void DOSpritePerfectEffect()
        {
            // The effect object belongs to the parent platform and is moved to this marker's
            // position each time.
            spritePerfectEffect = platformParent.spritePerfectEffect;
            
            if (spritePerfectEffect == null)
            {
                spritePerfectEffect = platformParent.spritePerfectEffect;
                
                if (spritePerfectEffect == null)
                {
                    return;
                }
            }
            
            spritePerfectEffect.transform.position = transform.position;
            spritePerfectEffect.SetActive(true);
            // The effect starts flat in X and Z and grows to twice its size over 0.3 seconds. The
            // two yoyo loops then shrink it back, so it ends at (0, 1, 0) after 0.6 seconds.
            spritePerfectEffect.transform.localScale = new Vector3(0f, 1f, 0f);
            spritePerfectEffect.transform.DOScale(new Vector3(2f, 1f, 2f), 0.3f).SetLoops(2, LoopType.Yoyo);
            
            if (!GlobalVariable.isRaceMode)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The body is empty, so hits routed here by SpritePerfectFail change nothing.
        /// </summary>
        public void OnFail(Vector3 position)
        {
        }
        
        void OnEnable()
        {
            spriteCircle.SetActive(!GlobalVariable.isRaceMode);
            spriteArrow.SetActive(GlobalVariable.isRaceMode);
            transform.localScale = Vector3.one;
            DOMove();
        }
        
        private void DOMove()
        {
            transform.localPosition = authoredPosition;
            // For example, at platformCount 51 a draw of 12.5 shifts the marker. At 50 or fewer
            // platforms it never moves.
            if (GlobalVariable.platformCount > 50 && Util.GetRandomNumber(0f,100f) < 20f)
            {
                Vector3 pos = transform.localPosition;
                pos.x = Util.GetRandomNumber(-max, max);
                // Scaled by the platform's width ratio, the same way Spike scales its offset.
                pos.x *= platformParent.cube.localScale.x / platformParent.defaultScale.x;
                transform.localPosition = pos; 
                   
            }
            
        }
    }
}
