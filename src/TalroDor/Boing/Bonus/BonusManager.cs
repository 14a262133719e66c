/*
 * Listens for the bonus delegate from Awake to OnDestroy and runs fever mode as a timer coroutine.
 * Each collection stops any running timer first. A bonus caught during fever therefore raises
 * onFeverModeStart again and restarts the full feverDuration rather than adding to it.
 * FeverModeEnd can also be called directly; it stops the pending timer, so the timer cannot end
 * fever a second time.
 */
using System.Collections;
using UnityEngine;

namespace TalroDor.Boing.Bonus
{
    /// <summary>
    /// A collected bonus starts fever mode: the fastest bounce and the camera's fever effects, for a few
    /// seconds.
    /// </summary>
    public class BonusManager : MonoBehaviour
    {
        public static BonusManager instance;
        public float feverDuration = 5f;

        void Awake()
        {
            instance = this;
            ListenerManager.onCollectBonus += OnCollectBonus;
        }

        void OnDestroy()
        {
            ListenerManager.onCollectBonus -= OnCollectBonus;
        }

        private void OnCollectBonus()
        {
            StopAllCoroutines();
            GlobalVariable.isFeverMode = true;
            ListenerManager.onFeverModeStart.Invoke();
            StartCoroutine(FeverMode());
        }

        private IEnumerator FeverMode()
        {
            yield return new WaitForSeconds(feverDuration);
            FeverModeEnd();
        }

        public void FeverModeEnd()
        {
            StopAllCoroutines();
            GlobalVariable.isFeverMode = false;
            ListenerManager.onFeverModeEnd.Invoke();
        }
    }
}
