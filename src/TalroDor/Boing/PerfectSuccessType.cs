/*
 * Which perfect success happened; Platform reports SCALE when its scale pickup is taken.
 */
namespace TalroDor.Boing
{
    public enum PerfectSuccessType
    {
        SUCCESS,
        SCALE
    }
}
