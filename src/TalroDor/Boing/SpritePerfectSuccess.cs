/*
 * The success collider of a perfect marker. It finds and caches the parent SpritePerfect when the
 * field is empty, then passes the hit position to OnSuccess.
 */
using UnityEngine;

namespace TalroDor.Boing
{
    public class SpritePerfectSuccess : SpriteScaleCollider
    {
        public override void DOAction(Vector3 position)
        {
            if (spriteScale == null)
            {
                spriteScale = GetComponentInParent<SpritePerfect>();
                if (spriteScale == null)
                {
                    return;
                }
            }
            spriteScale.OnSuccess(position);
        }
    }
}
