using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Translates the game's terms into the phone's language from the Localization table in Resources:
/// a header of languages, then a term and its translations a line.
/// </summary>
public class AALocalizationManager : MonoBehaviour
{
    public static AALocalizationManager instance;

    private Dictionary<string, string> translations = new Dictionary<string, string>();

    void Awake()
    {
        instance = this;
        string[][] rows = Resources.Load<TextAsset>("Localization").text.Split('\n').Select(l => l.TrimEnd('\r').Split(';')).ToArray();
        int column = System.Array.IndexOf(rows[0], Application.systemLanguage.ToString());
        if (column < 1) return;
        foreach (string[] row in rows.Skip(1).Where(r => r.Length > column))
        {
            translations[row[0]] = row[column];
        }
    }

    public string Translate(string term)
    {
        return translations.TryGetValue(term, out string translation) ? translation : term;
    }
}
