/*
 * A persistent singleton that plays sound effects in response to ListenerManager events. The
 * on/off setting lives in PlayerPrefs under "ButtonFX" and defaults to on (1). Turning sound on
 * sets each source's volume and subscribes the handlers. Turning it off mutes the sources and
 * unsubscribes, so no Play calls happen while it is off. A perfect hit unhooks the bounce sound
 * for 0.1 seconds, so the bounce sound does not play on top of the perfect sound.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace TalroDor.Boing.Sounds
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// The first instance to run Awake stays; a second SoundManager in a later scene destroys
        /// itself.
        /// </summary>
        public static SoundManager instance;

        public AudioSource playerBounce;
        public AudioSource click;
        public AudioSource diamond;
        public AudioSource gameOver;
        public AudioSource perfectScale;
        public AudioSource perfectSprite;
        public AudioSource knotWheelOfFortune;

        /// <summary>
        /// The getter reads PlayerPrefs on each access. The setter stores the value, applies
        /// volumes and listeners at once, then saves to disk.
        /// </summary>
        public bool isActivate
        {
            get
            {
                return PlayerPrefs.GetInt("ButtonFX", 1) == 1;
            }
            set
            {
                if (value)
                {
                    PlayerPrefs.SetInt("ButtonFX", 1);
                    SetVolumeOn();
                }
                else
                {
                    PlayerPrefs.SetInt("ButtonFX", 0);
                    SetVolumeOff();
                }

                PlayerPrefs.Save();
            }
        }

        void Awake()
        {
            // A duplicate that reaches Awake destroys its whole GameObject and returns before it
            // can replace the instance.
            if (instance != null && instance != this) { Destroy(gameObject); return; }
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        private IEnumerator Start()
        {
            // Subscribing needs ListenerManager, so Start waits frame by frame until its instance
            // exists.
            while (ListenerManager.instance == null)
            {
                yield return null;
            }

            // Sources stay muted and unsubscribed for one scaled-time second, and only then is the
            // saved setting applied.
            SetVolumeOff();
            yield return new WaitForSeconds(1);

            if (isActivate)
            {
                SetVolumeOn();
            }
            else
            {
                SetVolumeOff();
            }

        }

        private void SetVolumeOff()
        {
            playerBounce.volume = 0.0f;
            click.volume = 0f;
            diamond.volume = 0f;
            gameOver.volume = 0f;
            perfectScale.volume = 0f;
            knotWheelOfFortune.volume = 0f;
            RemoveListener();
        }

        private void SetVolumeOn()
        {
            playerBounce.volume = 1.0f;
            click.volume = 0.2f;
            diamond.volume = 0.3f;
            gameOver.volume = 1f;
            perfectSprite.volume = 0.5f;
            perfectScale.volume = 1f;
            knotWheelOfFortune.volume = 1f;
            AddListener();
        }

        private void OnDestroy()
        {
            RemoveListener();
        }

        public void AddListener()
        {
            // Removing the handlers first means repeated calls never register a handler twice.
            RemoveListener();

            ListenerManager.onPlayerBounce.AddListener(OnPlayerBounce);
            ListenerManager.onClick.AddListener(OnClick);
            ListenerManager.onAdd1Diamond.AddListener(OnAdd1Diamond);
            ListenerManager.onGameOver.AddListener(OnGameOver);
            ListenerManager.onPerfectScale.AddListener(OnPerfectScale);
            ListenerManager.onPerfectSuccess.AddListener(OnPerfectSprite);   
        }

        public void RemoveListener()
        {
            ListenerManager.onPlayerBounce.RemoveListener(OnPlayerBounce);
            ListenerManager.onClick.RemoveListener(OnClick);
            ListenerManager.onAdd1Diamond.RemoveListener(OnAdd1Diamond);
            ListenerManager.onGameOver.RemoveListener(OnGameOver);
            ListenerManager.onPerfectScale.RemoveListener(OnPerfectScale);
            ListenerManager.onPerfectSuccess.RemoveListener(OnPerfectSprite);           
        }

        private void OnPlayerBounce()
        {
            playerBounce.Play();
        }

        private void OnClick()
        {
            click.Play();
        }

        public void OnAdd1Diamond()
        {
            diamond.Play();
        }
        
        private void OnGameOver()
        {
            gameOver.Play();
        }

        /// <summary>
        /// Only a successful perfect plays a sound. The bounce handler is dropped and put back
        /// after 0.1 seconds, so a bounce inside that window stays silent.
        /// </summary>
        private void OnPerfectScale(bool success)
        {
            if (success)
            {
                ListenerManager.onPlayerBounce.RemoveListener(OnPlayerBounce);
                perfectScale.Play();
                DOVirtual.DelayedCall(0.1f, ReAddBounceListener);
            }
        }

        private void OnPerfectSprite(PerfectSuccessType perfectSuccessType)
        {
            if (perfectSuccessType == PerfectSuccessType.SUCCESS)
            {
                ListenerManager.onPlayerBounce.RemoveListener(OnPlayerBounce);
                perfectSprite.Play();
                DOVirtual.DelayedCall(0.1f, ReAddBounceListener);
            }
        }

        private void ReAddBounceListener()
        {
            // Removing before adding keeps overlapping delayed calls from two quick perfects from
            // double subscribing. The handler is re-added only if sound is still on, so muting
            // during the delay holds.
            ListenerManager.onPlayerBounce.RemoveListener(OnPlayerBounce);
            if (isActivate) ListenerManager.onPlayerBounce.AddListener(OnPlayerBounce);
        }
    }
}
