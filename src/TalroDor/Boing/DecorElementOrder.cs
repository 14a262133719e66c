using UnityEngine;

namespace TalroDor.Boing
{
    /// <summary>
    /// A world-builder decor piece; the camera moves to cameraPositionZ to show it.
    /// </summary>
    public class DecorElementOrder : MonoBehaviour
    {
        public float cameraPositionZ;
    }
}
