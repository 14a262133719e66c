/*
 * Loads two asset bundles from the iOS folder under streaming assets and keeps each in a static
 * field, so it is loaded at most once. LoadSceneBundle must run before LoadScene, because it fills
 * scenePaths. LoadScene then starts an async single-mode load of the first bundled scene whose
 * path contains "/Boing.unity". The private helpers work on scene names of the form "theme -
 * level" and on scene positions inside a bundle.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

public class SceneBundleManager
{
    private static AssetBundle  assetBundle;
    private static AssetBundle  sceneBundle;
    /// <summary>
    /// Null until LoadSceneBundle runs, and LoadScene reads it without a check.
    /// </summary>
    static string[]             scenePaths;

    private static string _streamingAssetPath
    {
        get
        {
           return Application.streamingAssetsPath + "/iOS";
        }
    }

    public static void LoadAssetBundle()
    {
        if (assetBundle == null)
        {
            assetBundle = AssetBundle.LoadFromFile(Path.Combine(_streamingAssetPath, "AssetBundle.assetBundle"));
        }
    }

    public static void LoadSceneBundle()
    {
        if (sceneBundle == null)
        {
            sceneBundle = AssetBundle.LoadFromFile(Path.Combine(_streamingAssetPath, "SceneBundle.assetBundle"));
        }
        // Read again on every call, even when the bundle was already cached.
        scenePaths = sceneBundle.GetAllScenePaths();
    }

    public static string GetCurrentLevelName()
    {
        return SceneManager.GetActiveScene().name;
    }

    public static AsyncOperation LoadScene()
    {
        string scene = "/Boing.unity";
        for (int i = 0; i < scenePaths.Length; i++)
        {
            // Matching is by substring, and the first matching path wins.
            if (scenePaths[i].Contains(scene)) 
            {
                return SceneManager.LoadSceneAsync(scenePaths[i], LoadSceneMode.Single);
            }
        }
        // Null when no bundled path contains the name, so callers must check the result before
        // using it.
        return null;
    }

    private static bool IsLastLevelFromBundle(AssetBundle assetBundle, string scene)
    {
        int index = GetSceneIndexFromBundle(assetBundle, scene);
        // A scene that is not found gives -1, which counts as last only when the bundle holds no
        // scenes (0 - 1 = -1).
        return (index == (assetBundle.GetAllScenePaths().Length - 1));
    }

    private static bool IsLastTheme(string theme)
    {
        string path = Path.Combine(_streamingAssetPath, theme+".assetBundle");
        // A theme counts as last when no bundle file named after it exists.
        return !File.Exists(path);
    }
    
    private static string GetThemeFromScene(string scene)
    {
        // For example, "FOREST - 004" splits into "FOREST" and "004", and the theme comes back as
        // "Forest".
        string[] splitScene = scene.Split(new string[]{" - "}, System.StringSplitOptions.None);
        string theme = splitScene[0];
        return FirstCharToUpper(theme.ToLower());
    }

    private static string GetLevelFromScene(string scene)
    {
        string[] splitScene = scene.Split(new string[]{" - "}, System.StringSplitOptions.None);
        // A name without " - " has no second part, so this indexing throws.
        string level = splitScene[1];
        return level;
    }

    private static int GetSceneIndexFromBundle(AssetBundle assetBundle, string scene)
    {
        string[] scenes = assetBundle.GetAllScenePaths();
        for (int i=0 ; i < scenes.Length; i++)
        {
            if (scenes[i].Contains(scene))
                return i;
        }

        return -1;

    }

    private static string GetScenePathFromBundle(AssetBundle assetBundle, string scene)
    {
        var scenePath = string.Empty;

        string[] scenes = assetBundle.GetAllScenePaths();
        for (int i=0 ; i < scenes.Length; i++)
        {
            scenePath = scenes[i];
            if (scenePath.Contains(scene))
                return scenePath;
        }

        // When nothing matches, this returns the last path scanned, or an empty string when the
        // bundle has no scenes.
        return scenePath;

    }

    private static string FirstCharToUpper(string input)
    {
        if (string.IsNullOrEmpty(input))
            throw new System.ArgumentException("ARGH!");

        var firstChar = input.First();
        var firstCharToUpper = firstChar.ToString().ToUpper();
        return firstCharToUpper + input.Substring(1);
    }

    private static string NextId(string currentId)
    {
        int n = 0;

        if (int.TryParse(currentId, out n))
        {
            n += 1;
            // For example, "007" becomes 8 and then "008". "999" gives "1000", since PadLeft only
            // adds zeros and never trims.
            return n.ToString().PadLeft(3,'0');
        }
        else 
        {
            throw new System.ArgumentException ("Non-numeric string passed as argument");
        }

    }
}
