// Stand-in for the CameraPlay screen effect: the rain drops on the screen, on or off.
public static class CameraPlay
{
    public static bool rainDrop;
    public static void RainDrop_ON() => rainDrop = true;
    public static void RainDrop_OFF() => rainDrop = false;
}
