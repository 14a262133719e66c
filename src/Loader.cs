using UnityEngine;

/// <summary>
/// The first scene's start: sets the frame rate and loads the game scene from the scene bundle.
/// </summary>
public class Loader : MonoBehaviour
{
    void Start()
    {
        AAUtils.InitFrameRate();
        SceneBundleManager.LoadAssetBundle();
        SceneBundleManager.LoadSceneBundle();
        SceneBundleManager.LoadScene();
    }
}
