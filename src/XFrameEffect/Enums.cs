/*
 * Filtering, compositing and downsampling mode choices.
 */
namespace XFrameEffect
{
    public enum XFRAME_FILTERING_MODE
    {
        Bilinear,
        NearestNeighbour
    }

    public enum XFRAME_COMPOSITING_METHOD
    {
        /// <summary>
        /// Values are explicit and not consecutive, so zero or two match no member.
        /// </summary>
        SecondCameraBillboardWorldSpace = 1,
        SecondCameraBlit = 3
    }

    public enum XFRAME_DOWNSAMPLING_METHOD
    {
        Disabled,
        AdaptativeDownsampling,
        HorizontalDownsampling,
        QuadDownsampling
    }
}
