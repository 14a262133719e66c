/*
 * Shared helpers: an in-place shuffle, random numbers, the diamond count and last score kept in
 * PlayerPrefs, and a reload of the active scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Util
{
    /// <summary>
    /// Fisher–Yates in place. The int Random.Range excludes its max, so j lies in 0..i; for three
    /// items, index 2 swaps with any of 0..2, then index 1 with 0 or 1.
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }

    public static float GetRandomNumber(float min, float max)
    {
        // Unity's float Random.Range includes both min and max.
        return Random.Range(min, max);
    }

    /// <summary>
    /// A number in [a, b] or in [c, d], each range taken half of the time.
    /// </summary>
    public static float GetRandomNumber(float a, float b, float c, float d)
    {
        return Random.value < .5f ? Random.Range(a, b) : Random.Range(c, d);
    }

    public static int GetDiamond()
    {
        return PlayerPrefs.GetInt("DIAMOND", 0);
    }

    public static void SetDiamond(int diamond)
    {
        PlayerPrefs.SetInt("DIAMOND", diamond);
    }

    public static void SetLastScore(int score)
    {
        PlayerPrefs.SetInt("LAST_SCORE", score);
    }

    public static AsyncOperation ReloadLevel()
    {
        ListenerManager.onSceneLoading.Invoke();
        // Raises onSceneLoading first, then reloads the active scene by name, replacing it;
        // callers can hold the returned operation to control when the new scene activates.
        return SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name, LoadSceneMode.Single);
    }
}
