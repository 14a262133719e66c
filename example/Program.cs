// The host of the game: runs the engine stand-in's frames at the game's frame rate and reads one command a
// line: tap, swipe PIXELS, click NAME, wait SECONDS. After each it prints what the screen shows: the
// active labels with their text, the active buttons, and where the ball is.
using System;
using System.Globalization;
using HedgehogTeam.EasyTouch;
using TalroDor.Boing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
Scenes.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    Console.WriteLine("> " + line.Trim());
    switch (words[0])
    {
        case "tap":
            EasyTouch.Touch(center);
            Frame();
            break;
        case "swipe":
            var position = center;
            EasyTouch.SwipeStart(position);
            for (int i = 0; i < 10; i++)
            {
                Frame();
                position.x += float.Parse(words[1], CultureInfo.InvariantCulture) / 10;
                EasyTouch.Swipe(position);
            }
            break;
        case "click":
            var button = Array.Find(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.name == words[1]);
            if (button == null) Console.WriteLine("  no button " + words[1]);
            else button.onClick.Invoke();
            Frame();
            break;
        case "wait":
            for (float t = 0; t < float.Parse(words[1], CultureInfo.InvariantCulture); t += Frame()) { }
            break;
        default:
            Console.WriteLine("  commands: tap, swipe PIXELS, click NAME, wait SECONDS");
            continue;
    }
    foreach (var label in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
    {
        if (label.text.Length > 0 && Shown(label.transform)) Console.WriteLine($"  {label.name}: {label.text.Replace('\n', ' ').Trim()}");
    }
    foreach (var b in UnityEngine.Object.FindObjectsOfType<Button>())
    {
        if (Shown(b.transform)) Console.WriteLine($"  [{b.name}]");
    }
    if (Player.instance != null) Console.WriteLine("  ball " + Player.instance.playerSphere.position);
}
Engine.Quit();

static float Frame()
{
    float deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
    Engine.Step(deltaTime);
    return deltaTime;
}

static bool Shown(Transform t)
{
    for (; t != null; t = t.parent)
    {
        var group = t.GetComponent<CanvasGroup>();
        if (group != null && group.alpha == 0) return false;
    }
    return true;
}
