using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ForceLocalisation : MonoBehaviour
{
    /// <summary>
    /// Key looked up in the translation manager and, prefixed with "THERM_", in PlayerPrefs; null
    /// or empty leaves the text untouched.
    /// </summary>
    public string THERM;
    public TextMeshProUGUI text;
    public string translation;

    void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    void Start()
    {
        if (THERM == null)
            return;
        if (string.IsNullOrEmpty(THERM))
            return;

        if (text == null)
            text = GetComponent<TextMeshProUGUI>();
        if (text == null)
            return;

        // A translation cached by an earlier run shows at once; a missing key returns an empty
        // string, which still overwrites the text.
        translation = PlayerPrefs.GetString("THERM_" + THERM, string.Empty);
        if (translation != null && !string.IsNullOrEmpty(THERM) && text != null)
        {
            text.SetText(translation);
        }

        // After six unscaled seconds the fresh translation is fetched, cached for the next start,
        // then shown.
        DOVirtual.DelayedCall(6, delegate
        {
            translation = AALocalizationManager.instance.Translate(THERM);
            if (translation != null && !string.IsNullOrEmpty(THERM))
            {
                PlayerPrefs.SetString("THERM_" + THERM, translation);
                if (text != null)
                {
                    text.SetText(translation);
                }
            }
        }, true).SetUpdate(true);
    }
}
