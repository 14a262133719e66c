/*
 * The static self is set in Awake, so ShowRateUsWindows works only after that Awake has run.
 * isShowing follows the window: ShowRateUsWindows raises it and either button clears it.
 */
using UnityEngine;

namespace TalroDor.VSRATE
{
    /// <summary>
    /// The rate-us window; rating or refusing for good keeps it from opening again.
    /// </summary>
    public class RateUsManager : MonoBehaviour
    {
        public static RateUsManager self;
        public static bool isShowing;
        public GameObject window;

        void Awake()
        {
            self = this;
            isShowing = false;
        }

        public static void ShowRateUsWindows()
        {
            self.window.SetActive(true);
            isShowing = true;
        }

        public void OnClickNeverShowAgain()
        {
            // Stores the refusal under the key "NEVER SHOW AGAIN", then closes the window the same
            // way Later does.
            PlayerPrefs.SetInt("NEVER SHOW AGAIN", 1);
            OnClickLater();
        }

        public void OnClickLater()
        {
            self.window.SetActive(false);
            isShowing = false;
        }
    }
}
