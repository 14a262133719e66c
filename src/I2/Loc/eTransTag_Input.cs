/*
 * Names input kinds a translation tag can target, Any being zero.
 */
namespace I2.Loc
{
    public enum eTransTag_Input
    {
        Any,
        PC,
        Touch,
        VR,
        XBox,
        PS4,
        Controller
    }
}
