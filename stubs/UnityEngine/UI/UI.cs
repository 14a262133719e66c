// Stand-in for the Unity engine's UI components that the game uses: Mask, Image and Button. Clicks come
// from the host (Button.onClick.Invoke).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Mask : Behaviour
    {
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
