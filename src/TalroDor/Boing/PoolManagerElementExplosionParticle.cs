/*
 * This object is hidden and its particle system emptied each time ListenerManager signals that a
 * fade-in animation ended.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TalroDor.Boing
{
    public class PoolManagerElementExplosionParticle : MonoBehaviour
    {
        #region Variables

        public ParticleSystem particle;

        #endregion

        private void Awake()
        {
            ListenerManager.onAnimFadeInEnd.AddListener(onAnimFadeInEnd);
        }

        private void onAnimFadeInEnd()
        {
            gameObject.SetActive(false);
            // Clearing removes particles already emitted, so none show when reactivated.
            particle.Clear();
        }
    }
}
