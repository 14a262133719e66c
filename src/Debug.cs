using UnityEngine;

/// <summary>
/// The game's options, set on the scene's Debug object; a release build has them all off.
/// </summary>
public class Debug : MonoBehaviour
{
    public static Debug instance;
    public static bool isInit;
    public static bool isDebugBuild => UnityEngine.Debug.isDebugBuild;

    public bool CONTINUE_DELAY;
    public bool KEEP_COMBO_COUNT;
    public bool FORCE_LEVELS;
    public bool FORCE_POSITIVE_DEATH;
    public bool FORCE_ACTIVATE_GAME_OVER_MENU;
    public bool FORCE_ACTIVATE_TOUCHV3;
    public bool FORCE_MULTIPLE_ROAD_ENDLESS_MODE;

    void Awake()
    {
        instance = this;
        isInit = true;
    }
}
