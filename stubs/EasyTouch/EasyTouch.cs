// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): the touch screen's gestures as static events, raised
// by the host (Touch, Swipe: stand-in only API).
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public int fingerIndex;
        public Vector2 position;
    }

    public class EasyTouch
    {
        public delegate void GestureHandler(Gesture gesture);
        public static event GestureHandler On_TouchStart, On_SwipeStart, On_Swipe;

        public static void Touch(Vector2 position) => On_TouchStart?.Invoke(new Gesture { position = position });

        public static void SwipeStart(Vector2 position) => On_SwipeStart?.Invoke(new Gesture { position = position });

        public static void Swipe(Vector2 position) => On_Swipe?.Invoke(new Gesture { position = position });
    }
}
