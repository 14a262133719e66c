using System;
using System.IO;
using System.Linq;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using TalroDor.Boing;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the host does: boots it from the loader, runs frames, taps, swipes and clicks.
/// </summary>
static class Play
{
    public const float Frame = 1f / 60;

    public static GameManager Game => UnityEngine.Object.FindObjectOfType<GameManager>();

    /// <summary>
    /// A fresh start of the app on a phone of its own (its saved data in prefs), up to the start screen;
    /// setup runs once the game scene's objects are awake, before they start.
    /// </summary>
    public static string Boot(string prefs = null, Action setup = null)
    {
        Engine.Reset();
        DOTween.KillAll();
        VoodooSauce.Reset();
        GlobalVariable.isRaceMode = false;
        Application.persistentDataPath = prefs ?? Path.Combine(Path.GetTempPath(), "boing-tests", Guid.NewGuid().ToString());
        UnityAction<Scene, LoadSceneMode> loaded = null;
        loaded = (scene, mode) =>
        {
            if (scene.name != "Boing") return;
            SceneManager.sceneLoaded -= loaded;
            UnityEngine.Random.InitState(7);
            setup?.Invoke();
        };
        SceneManager.sceneLoaded += loaded;
        Scenes.Start();
        Wait(3);
        return Application.persistentDataPath;
    }

    /// <summary>
    /// A phone whose saved data holds these values.
    /// </summary>
    public static string Saved(params (string key, int value)[] values)
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "boing-tests", Guid.NewGuid().ToString());
        foreach (var (key, value) in values) PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
        return Application.persistentDataPath;
    }

    public static void Wait(float seconds, bool steer = false)
    {
        for (float t = 0; t < seconds; t += Frame)
        {
            if (steer) Steer();
            Engine.Step(Frame);
        }
    }

    public static void Until(Func<bool> done, float seconds = 60, bool steer = false)
    {
        for (float t = 0; !done(); t += Frame)
        {
            Assert.True(t < seconds, "timed out");
            Wait(Frame, steer);
        }
    }

    public static void Tap()
    {
        EasyTouch.Touch(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Engine.Step(Frame);
    }

    public static void Swipe(float pixels)
    {
        var position = new Vector2(Screen.width / 2f, Screen.height / 2f);
        EasyTouch.SwipeStart(position);
        for (int i = 0; i < 10; i++)
        {
            Engine.Step(Frame);
            position.x += pixels / 10;
            EasyTouch.Swipe(position);
        }
    }

    public static void FallOff()
    {
        Swipe(-400);
        Until(() => Time.timeScale == 0);
        Wait(.5f);
    }

    public static void Click(string name)
    {
        UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == name).onClick.Invoke();
        Engine.Step(Frame);
    }

    public static bool HasButton(string name) => UnityEngine.Object.FindObjectsOfType<Button>().Any(b => b.name == name);

    public static string Label(string name) => UnityEngine.Object.FindObjectsOfType<TMP_Text>().FirstOrDefault(l => l.name == name)?.text.Trim();

    public static Platform[] Platforms => PoolManager.instance.platforms.Where(p => p.gameObject.activeInHierarchy).ToArray();

    /// <summary>
    /// A tester's steering: over the platform the ball flies to once it is half way there, away from its spike.
    /// </summary>
    static void Steer()
    {
        var game = Game;
        if (game == null || !game.gameIsStarted || game.isGameOver) return;
        var ball = game.playerParent.position;
        var next = Platforms.Where(p => p.lastSpawnPlatform != p && p.transform.position.z > ball.z - 2.5f).OrderBy(p => p.transform.position.z).FirstOrDefault();
        if (next == null) return;
        float x = next.transform.position.x;
        if (next.spike.gameObject.activeSelf) x -= Math.Sign(next.spike.transform.localPosition.x) * 1f;
        game.playerParent.position = new Vector3(x, ball.y, ball.z);
    }
}
