/*
 * The base class for a perfect marker's colliders. It holds the SpritePerfect link, and its
 * DOAction only fills that link from the parent chain and does nothing else.
 */
using UnityEngine;

namespace TalroDor.Boing
{
    public class SpriteScaleCollider : MonoBehaviour
    {
        public SpritePerfect spriteScale;

        public virtual void DOAction(Vector3 position)
        {
            if (spriteScale == null)
            {
                spriteScale = GetComponentInParent<SpritePerfect>();
                if (spriteScale == null)
                {
                    return;
                }
            }
        }
    }

}
