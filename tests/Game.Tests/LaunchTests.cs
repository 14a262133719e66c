/*
 * Boots the game from its loader and checks the start screen: the Boing scene is active, the menu
 * buttons and the diamond count show, the camera is tilted and platforms are laid out. A single
 * tap then starts a run that scores.
 */
using System.Linq;
using TalroDor.Boing;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void TheLoaderStartsTheGameSceneOnItsStartScreen()
    {
        Play.Boot();

        Assert.Equal("Boing", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.All(new[] { "RaceMode", "Challenges", "Shop", "Upgrade", "Sound" }, b => Assert.True(Play.HasButton(b)));
        Assert.Equal("0", Play.Label("Diamonds"));
        Assert.Null(Play.Label("Score"));
        Assert.Equal(24f, Camera.main.transform.eulerAngles.x, 2);
        var ahead = Play.Platforms.Select(p => p.transform.position.z).Where(z => z > 0).OrderBy(z => z).Take(20).ToArray();
        // The twenty nearest platforms ahead of the origin sit 5 units apart, at z = 5, 10, … 100.
        Assert.Equal(Enumerable.Range(1, 20).Select(i => i * 5f), ahead);

        Play.Tap();
        Play.Wait(3);

        // The ball is not steered here, yet three seconds after the tap the score has reached at
        // least 3.
        Assert.True(int.Parse(Play.Label("Score")) >= 3);
    }
}
