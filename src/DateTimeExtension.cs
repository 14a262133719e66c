/*
 * Stores a DateTime in PlayerPrefs as a string under a key and parses it back. Returns the current
 * time when the key is missing.
 */
using UnityEngine;

public static class DateTimeExtension
{
  public static void SaveDate(this System.DateTime _date, string Key = "SavedDate")
  {

    PlayerPrefs.SetString(Key, System.Convert.ToString(_date));
  }

  public static System.DateTime GetSavedDate(string key = "SavedDate")
  {
    if (PlayerPrefs.HasKey(key))
    {
      return System.Convert.ToDateTime(PlayerPrefs.GetString(key));
    }
    else
    {
      return System.DateTime.Now;
    }

  }
}
