using UnityEngine;
using UnityEngine.UI;

namespace TalroDor.Boing.Race
{
    /// <summary>
    /// The race progress bar: how far the player is toward the flag.
    /// </summary>
    public class ProgressionRace : MonoBehaviour
    {
        public Image fill;

        void Update()
        {
            fill.fillAmount = Mathf.Clamp01(Player.instance.transform.position.z / GlobalVariable.distZEnd);
        }
    }
}
