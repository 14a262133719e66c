// Stand-in for DisplayMetricsAndroid: the phone's display metrics.
public static class DisplayMetricsAndroid
{
    public static int WidthPixels => UnityEngine.Screen.width;
}
