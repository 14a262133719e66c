using TMPro;
using UnityEngine;

namespace TalroDor.Boing.Race
{
    /// <summary>
    /// A racer's rank, shown above it in race mode.
    /// </summary>
    public class Ranking : MonoBehaviour
    {
        public TextMeshPro rankText;
        public int last_rank;

        void Update()
        {
            rankText.gameObject.SetActive(GlobalVariable.isRaceMode);
        }

        public void SetText(int rank)
        {
            last_rank = rank;
            rankText.SetText(rank.ToString());
        }
    }
}
