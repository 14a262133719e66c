using System;
using DG.Tweening;
using UnityEngine;

namespace TalroDor.Continue
{
    /// <summary>
    /// The continue offer after a death: a rewarded video continues the run, "no thanks" ends it. With
    /// Debug.CONTINUE_DELAY, "no thanks" shows only after a moment.
    /// </summary>
    public class ContinueManager : MonoBehaviour
    {
        private const float declineDelay = 2f;

        public static ContinueManager instance;
        public GameObject panel;
        public GameObject buttonNoThanks;

        private Action<bool> onDone;

        void Awake()
        {
            instance = this;
        }

        public void Show(Action<bool> callback)
        {
            onDone = callback;
            panel.SetActive(true);
            buttonNoThanks.SetActive(!Debug.instance.CONTINUE_DELAY);
            if (Debug.instance.CONTINUE_DELAY)
            {
                DOVirtual.DelayedCall(declineDelay, delegate { buttonNoThanks.SetActive(true); }, true);
            }
        }

        public void OnClickContinue()
        {
            VoodooSauce.ShowRewardedVideo(delegate (bool watched)
            {
                if (watched) Close(true);
            });
        }

        public void OnClickNoThanks()
        {
            Close(false);
        }

        private void Close(bool continued)
        {
            panel.SetActive(false);
            onDone(continued);
        }
    }
}
