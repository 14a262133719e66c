using UnityEngine;

namespace TalroDor.Boing.Race
{
    /// <summary>
    /// A racer hopping along the road beside the player, a tenth slower than the player's bounce without
    /// the race boost, which is the player's alone; a bot that can speed up runs a tenth faster while it
    /// is behind the player. The first racer at the flag wins.
    /// </summary>
    public class Bot : MonoBehaviour
    {
        private const float hopHeight = 2.5f;

        public bool canSpeedUp;
        public GameObject skin;

        private GameManager gameManager;

        /// <summary>
        /// Takes place number index on the start line, beside the player, wearing the next skin.
        /// </summary>
        public void SetPosition(int index)
        {
            canSpeedUp = false;
            gameManager = FindObjectOfType<GameManager>();
            transform.position = new Vector3((index % 2 == 0 ? -1.5f : 1.5f) * (1 + index / 2), 0f, 0f);
            if (skin != null) Destroy(skin);
            skin = Instantiate(Resources.Load<GameObject>(RaceManager.instance.GetSkinPath()));
            skin.transform.SetParent(transform, false);
            skin.SetActive(true);
        }

        void Update()
        {
            if (!gameManager.gameIsStarted || gameManager.isGameOver || gameManager.stopAnimFromChallenge || Time.timeScale == 0f) return;

            bool behind = transform.position.z < gameManager.playerParent.position.z;
            float pace = canSpeedUp && behind ? 1.1f : .9f;
            float speed = gameManager.formulaHelper.speedBeforeBoost > 0 ? gameManager.formulaHelper.speedBeforeBoost : GlobalVariable.currentSpeedBounceInSeconds;
            Vector3 position = transform.position;
            position.z = Mathf.Min(position.z + pace * 5f / (2f * speed) * Time.deltaTime, GlobalVariable.distZEnd);
            float hop = position.z / 5f % 1f;
            position.y = hopHeight * 4f * hop * (1f - hop);
            transform.position = position;

            if (position.z >= GlobalVariable.distZEnd)
            {
                gameManager.GameOverRace();
            }
        }
    }
}
