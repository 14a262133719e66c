/*
 * Holds the game's events as static fields, so they exist before any scene object wakes and keep
 * their listeners across scene loads. A listener stays until it is removed, which is why
 * subscribers such as BonusManager take theirs off in OnDestroy. Only the first instance to wake
 * is kept and subscribed to SceneManager.sceneLoaded. Each load then runs a coroutine on that
 * instance, and the coroutine raises onSceneLoaded.
 */
using System.Collections;
using TalroDor.Boing;
using TalroDor.Boing.Challenges;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's events, made once and shared by every scene; the instance lives across scene loads and
/// raises onSceneLoaded one frame after a scene has loaded, once its objects have started.
/// </summary>
public class ListenerManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; while it is set, every later copy destroys itself.
    /// </summary>
    public static ListenerManager instance;

    public static UnityEvent onSceneLoaded = new UnityEvent();
    public static UnityEvent onSceneLoading = new UnityEvent();
    public static UnityEvent onAnimFadeInStart = new UnityEvent();
    public static UnityEvent onAnimFadeInEnd = new UnityEvent();
    public static UnityEvent onAnimFadeOutStart = new UnityEvent();
    public static UnityEvent onAnimFadeOutEnd = new UnityEvent();
    public static UnityEvent doUpdateSmoothCamera = new UnityEvent();
    public static UnityEvent onFeverModeStart = new UnityEvent();
    public static UnityEvent onFeverModeEnd = new UnityEvent();
    public static UnityEvent onCloseShop = new UnityEvent();
    public static UnityEvent onGameStart = new UnityEvent();
    public static UnityEvent onAdd1Diamond = new UnityEvent();
    public static UnityEvent onPlayerBounce = new UnityEvent();
    public static UnityEvent onGameOver = new UnityEvent();
    public static UnityEvent onClick = new UnityEvent();
    public static UnityEvent<bool> onRaceModeClicked = new UnityEvent<bool>();
    public static UnityEvent<bool> onPerfectScale = new UnityEvent<bool>();
    public static UnityEvent<bool> doBlockTouch = new UnityEvent<bool>();
    public static UnityEvent<int> onAddPoint = new UnityEvent<int>();
    public static UnityEvent<int> onUpdateWorldBuilder = new UnityEvent<int>();
    public static UnityEvent<int> onUpdateWorldBuilderDone = new UnityEvent<int>();
    public static UnityEvent<int> onEndlessLevelChanged = new UnityEvent<int>();
    public static UnityEvent<float> onPlatformScale = new UnityEvent<float>();
    public static UnityEvent<Vector3> onPlayerMove = new UnityEvent<Vector3>();
    public static UnityEvent<Vector3> onPerfect = new UnityEvent<Vector3>();
    public static UnityEvent<Platform> onDespawPlatform = new UnityEvent<Platform>();
    public static UnityEvent<ChallengeLevel> onSelectChallenge = new UnityEvent<ChallengeLevel>();
    public static UnityEvent<CHALLENGE_CAMERA> onClickedChallengeCameraType = new UnityEvent<CHALLENGE_CAMERA>();
    public static UnityEvent<PerfectSuccessType> onPerfectSuccess = new UnityEvent<PerfectSuccessType>();
    public static UnityEvent<int, bool> onDiamiond = new UnityEvent<int, bool>();
    /// <summary>
    /// A plain delegate rather than a UnityEvent: subscribers use += and -=, and it stays null
    /// until one subscribes, so invoking it needs a null check.
    /// </summary>
    public static UnityAction onCollectBonus;

    void Awake()
    {
        // A copy made by a later scene load leaves the first instance in place.
        if (instance != null)
        {
            // Returning here keeps the copy from taking over instance or adding a second
            // sceneLoaded handler, which would raise onSceneLoaded twice for each load.
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        // A destroyed copy never subscribed, so only the kept instance removes the handler.
        if (instance == this) SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        StartCoroutine(InvokeOnSceneLoaded());
    }

    IEnumerator InvokeOnSceneLoaded()
    {
        // Resuming on the next frame is the delay, and the coroutine survives the load because it
        // runs on this kept object.
        yield return null;
        onSceneLoaded.Invoke();
    }
}
