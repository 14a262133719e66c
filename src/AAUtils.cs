/*
 * Sets frame pacing and screen resolution from the Android SDK level, treating level 23 or above
 * as a recent device, and keeps a shuffled pool of weighted values from 0 to 100. InitFrameRate
 * applies the frame settings on every call, builds the pool only on its first call, and reshuffles
 * the pool each time. GetRandom100 reads the pool and its cached length, so InitFrameRate must run
 * first.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Des fonctions utilitaires dont on a besoin sur plusieurs projets
/// </summary>
public static class AAUtils
{

  /// <summary>
  /// Each value i is added (i/10)² times, using integer division. So 0 to 9 never appear, 15
  /// appears once, 25 four times and 100 a hundred times, for 2950 entries in all.
  /// </summary>
  public static List<int> listIntForRandom100;
  private static int countRandom100;
  private static int lengthRandom100;

  public static void DOPlayerSettings()
  {
  }

  private static bool isInit = false;
  public static void InitFrameRate()
  {
    SetFrameRate();

    if (isInit == false)
    {
      isInit = true;
      // -- On prépare les valeurs aléatoires
      listIntForRandom100 = new List<int>();
      for (int i = 0; i <= 100; i++)
      {
        Util.Shuffle(listIntForRandom100);
        for (int j = 0; j < (i / 10) * (i / 10); j++)
        {
          listIntForRandom100.Add(i);
          Util.Shuffle(listIntForRandom100);
        }
        Util.Shuffle(listIntForRandom100);
      }
      Util.Shuffle(listIntForRandom100);
      lengthRandom100 = listIntForRandom100.Count;
    }

    // Reshuffled on every call, even after the pool is built, while the draw counter keeps its
    // position.
    Util.Shuffle(listIntForRandom100);
  }

  public static int GetRandom100()
  {
    countRandom100++;
    // The counter is increased before indexing, so the first draw reads index 1. Draws wrap around
    // after lengthRandom100 calls.
    return listIntForRandom100[countRandom100 % lengthRandom100];
  }

  /* ================================================================
   * ================================================================
   * ============== On controle la qualité de l'affichage ==========
   * ================================================================
   * ================================================================ */

  private static int getSDKInt()
  {
    using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
    {
      return version.GetStatic<int>("SDK_INT");
    }
  }

  public static void SetQualityScreen()
  {
    Resolution _currentReso = Screen.currentResolution;

    int _op = int.Parse(SystemInfo.operatingSystem.Substring(SystemInfo.operatingSystem.IndexOf("-") + 1, 3));

    // Recent devices render at roughly 70% of each native side at 60 Hz. Older ones keep full
    // resolution at 40 Hz.
    if (getSDKInt() >= 23)
    {
      //les téléphones récents
      float _quality = 0.7f;
      Screen.SetResolution((int)(_currentReso.width * _quality), (int)(_currentReso.height * _quality), true, 60);
    }
    else
    {
      //les téléphones anciens
      Screen.SetResolution(_currentReso.width, _currentReso.height, true, 40);
    }


  }

  public static void SetFrameRate()
  {

    if (getSDKInt() >= 23)
    {
      //les téléphones récents
      QualitySettings.vSyncCount = 0;
      // This takes effect because vSync was switched off just above; Unity ignores targetFrameRate
      // while vSync is on.
      Application.targetFrameRate = 60;
      // About 1/12 s, so physics steps 12 times per second, and a frame's delta is capped at five
      // steps.
      Time.fixedDeltaTime = 0.083333336f;
      Time.maximumDeltaTime = 0.416666657f;
    }
    else
    {
      //les téléphones anciens
      QualitySettings.vSyncCount = 0;
      Application.targetFrameRate = 40;
      Time.fixedDeltaTime = 1f;
      Time.maximumDeltaTime = 5f;
    }


  }

  public static bool isOldDevice()
  {

    if (getSDKInt() >= 23)
    {
      return false;
    }
    else
    {
      return true;
    }


  }

}
