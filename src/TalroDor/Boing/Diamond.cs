using UnityEngine;

namespace TalroDor.Boing
{
    /// <summary>
    /// A diamond on a platform: touching it adds one diamond and shows the diamond particle.
    /// </summary>
    public class Diamond : MonoBehaviour, ICollision
    {
        public bool DOOnTriggerEnter()
        {
            ListenerManager.onAdd1Diamond.Invoke();
            ParticleSystem particle = PoolManager.instance.GetDiamondParticle();
            particle.transform.position = transform.position;
            particle.gameObject.SetActive(true);
            gameObject.SetActive(false);
            return false;
        }
    }
}
