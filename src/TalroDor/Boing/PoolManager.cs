using System.Collections.Generic;
using TalroDor.Boing.Race;
using TMPro;
using UnityEngine;

namespace TalroDor.Boing
{
    /// <summary>
    /// Pools of the platforms, bots and effects a run reuses: an inactive element is handed out again,
    /// and a new one is made from the template only when all are in use.
    /// </summary>
    public class PoolManager : MonoBehaviour
    {
        public static PoolManager instance;

        public List<Platform> platforms = new List<Platform>();
        public List<Bot> bots = new List<Bot>();
        public ParticleSystem diamondParticle;
        public List<ParticleSystem> diamondParticles = new List<ParticleSystem>();
        public TextMeshPro scoreText;
        public List<TextMeshPro> scoreTexts = new List<TextMeshPro>();
        public List<ParticleSystem> explosionParticles = new List<ParticleSystem>();
        public List<ParticleSystem> explosionConfettis = new List<ParticleSystem>();

        void Awake()
        {
            instance = this;
        }

        private static T Get<T>(List<T> pool, T template) where T : Component
        {
            T element = pool.Find(e => !e.gameObject.activeSelf);
            if (element == null)
            {
                element = Instantiate(template);
                pool.Add(element);
            }
            return element;
        }

        public Platform GetPlatform(GameManager gm)
        {
            return Get(platforms, gm.platformPrefab.GetComponent<Platform>());
        }

        public Bot GetBot()
        {
            Bot bot = Get(bots, FindObjectOfType<GameManager>().botPrefab);
            bot.gameObject.SetActive(true);
            return bot;
        }

        /// <summary>
        /// Hides every bot, then shows count of them (-1: none).
        /// </summary>
        public void GetBots(int count)
        {
            bots.ForEach(b => b.gameObject.SetActive(false));
            for (int i = 0; i < count; i++)
            {
                GetBot();
            }
        }

        public ParticleSystem GetDiamondParticle()
        {
            return Get(diamondParticles, diamondParticle);
        }

        public TextMeshPro GetScoreText()
        {
            return Get(scoreTexts, scoreText);
        }

        public void Reset()
        {
            platforms.ForEach(p => p.gameObject.SetActive(false));
            bots.ForEach(b => b.gameObject.SetActive(false));
        }
    }
}
