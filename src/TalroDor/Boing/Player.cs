using UnityEngine;

namespace TalroDor.Boing
{
    /// <summary>
    /// The player: this transform is the point GameManager moves; the sphere is the ball drawn on it, and
    /// follows it across.
    /// </summary>
    public class Player : MonoBehaviour
    {
        public static Player instance;

        public Transform playerSphere;
        public Transform playerShadow;
        public Transform characterTransform;
        public GameObject speedUpParticle;

        void Awake()
        {
            instance = this;
            ListenerManager.onPlayerMove.AddListener(OnPlayerMove);
        }

        void OnDestroy()
        {
            ListenerManager.onPlayerMove.RemoveListener(OnPlayerMove);
        }

        private void OnPlayerMove(Vector3 position)
        {
            playerSphere.position = new Vector3(position.x, playerSphere.position.y, playerSphere.position.z);
        }

        public void Reset()
        {
            playerSphere.position = transform.position;
            playerSphere.localScale = Vector3.one;
            playerShadow.gameObject.SetActive(true);
            characterTransform.localEulerAngles = Vector3.zero;
            speedUpParticle.SetActive(false);
        }
    }
}
