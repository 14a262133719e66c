/*
 * A spike obstacle on a Platform. On each enable it cancels any pending hide, turns its collider
 * back on, restores its scale, moves to a random sideways offset scaled by the platform's width,
 * and takes a darkened, hue-inverted tint of the platform color. HideMe flattens the spike over
 * 0.4 seconds, ignoring time scale, and then deactivates it. Both hit handlers turn the collider
 * off, so a spike reacts to only one contact.
 */
using DG.Tweening;
using UnityEngine;

namespace TalroDor.Boing
{
    public class Spike : MonoBehaviour, ICollision
    {
        /// <summary>
        /// Holds the HideMe tween, so OnEnable and Reset can kill it before its completion
        /// deactivates the object again.
        /// </summary>
        Tweener tweener;

        [SerializeField] private Platform platformParent;
        public MeshRenderer             m_meshRenderer;
        public Transform                spikeContainer;
        [SerializeField] private Vector3 defaultScale;
        public Collider                 m_collider;

        private float max = 1.4f;

        void OnEnable()
        {
            if (tweener != null)
            {
                tweener.Kill();
            }

            m_collider.enabled = true;

            spikeContainer.localScale = defaultScale;

            Vector3 pos = transform.localPosition;
            pos.x = 0f;
            transform.localPosition = pos;
            DOMove();
            
            DOColorUpdate();
        }

        public void Reset()
        {
            if (tweener != null)
            {
                tweener.Kill();
            }

            spikeContainer.localScale = defaultScale;
        }

        void OnDisable()
        {
            gameObject.SetActive(false);
            spikeContainer.DOKill();
            m_collider.enabled = false;
        }

        public void HideMe()
        {
            m_collider.enabled = false;
            
            // SetUpdate(true) lets the shrink finish even while the time scale is zero.
            tweener = spikeContainer.DOScaleY(0, 0.4f)
                .SetEase(Ease.OutBack)
                .SetUpdate(true)
                .OnComplete(() =>
                {
                    gameObject.SetActive(false);
                });
        }

        public void DOColorUpdate()
        {
            var platformColor = platformParent.GetMaterial().color;
            // Each channel is halved before the hue inversion. For example, (0.8, 0.4, 0.2)
            // becomes (0.4, 0.2, 0.1).
            platformColor.r /= 2f;
            platformColor.g /= 2f;
            platformColor.b /= 2f;
            m_meshRenderer.material.color = platformColor.InvertHue();
        }
        
        /// <summary>
        /// Returns true whether or not a parent Platform is found. The lookup only caches the
        /// parent.
        /// </summary>
        public bool DOOnTriggerEnter()
        {
            m_collider.enabled = false;
            if (platformParent == null)
            {
                platformParent = GetComponentInParent<Platform>();
                if (platformParent == null)
                {
                    return true;
                }
            }
            
            m_collider.enabled = false;
            
            return true;
        }

        public void DOAction(Vector3 position, GameManager _gameManager)
        {
            m_collider.enabled = false;
            if (platformParent == null)
            {
                platformParent = GetComponentInParent<Platform>();
                if (platformParent == null)
                {
                    return;
                }
            }
            
            m_collider.enabled = false;
        }

        private void DOMove()
        {
            Vector3 pos = transform.localPosition;
            pos.x = Util.GetRandomNumber(-max, -max/5f, max/5f, max);
            // The offset grows with the platform's width. For example, a cube x scale of 2 over a
            // default of 1 turns 0.7 into 1.4.
            pos.x *= platformParent.cube.localScale.x / platformParent.defaultScale.x;
            transform.localPosition = pos;
        }
    }
}
