// Stand-in for the Beautify camera image effect: a component the camera turns on and off; nothing is drawn.
namespace BeautifyEffect
{
    public class Beautify : UnityEngine.MonoBehaviour
    {
    }
}
