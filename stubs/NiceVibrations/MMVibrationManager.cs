// Stand-in for NiceVibrations (MoreMountains.NiceVibrations): the phone's vibrator; it keeps the last
// haptic played.
namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        None,
        Success,
        Failure,
        HeavyImpact
    }

    public static class MMVibrationManager
    {
        public static HapticTypes lastHaptic;
        public static void Haptic(HapticTypes type) => lastHaptic = type;
    }
}
