/*
 * Writes localized text into a TextMeshPro label as a prefix, a translated key and a suffix,
 * joined by single spaces. The label is fetched from the same GameObject whenever the field is
 * empty. A pass does nothing while AALocalizationManager.instance is missing or no key is set.
 * Text refreshes on every enable, and with translateAuto also at Start and again one unscaled
 * second later.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class TranslateTmpro : MonoBehaviour
{
    public         TextMeshProUGUI             textTM;
    public         string                      textToTranslate;
    public         string                      textToAddBefore;
    public         string                      textToAddAfter;
    public         bool                        translateAuto  = true;

    public string textFinal = string.Empty;

    private void Awake()
    {
        if (textTM == null)
        {
            textTM = GetComponent<TextMeshProUGUI>();
        }
    }


    void OnEnable()
    {
        if (textTM == null)
        {
            textTM = GetComponent<TextMeshProUGUI>();
        }
        
        DOTranslate();
    }

    IEnumerator Start()
    {
        if(textTM == null)
        {
            textTM = this.GetComponent<TextMeshProUGUI>();
        }

        if (translateAuto)
        {
            DOTranslate();
            
            // Realtime waiting means the second pass still runs while the time scale is zero.
            yield return new WaitForSecondsRealtime(1);
            
            DOTranslate();
        }

    }
    
    public void DOTranslate()
    {
        if (textTM == null)
        {
            textTM = GetComponent<TextMeshProUGUI>();
        }
        
        if (AALocalizationManager.instance == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(textToTranslate))
        {
            return;
        }
        
        if (string.IsNullOrEmpty(textToAddBefore))
        {
            textToAddBefore = string.Empty;
        }
        
        if (string.IsNullOrEmpty(textToAddAfter))
        {
            textToAddAfter = string.Empty;
        }

        // The spaces are always inserted, so an empty prefix leaves a leading space. For example,
        // "", a translation "T" and "5" give " T 5".
        textTM.SetText( string.Format("{0} {1} {2}", textToAddBefore, AALocalizationManager.instance.Translate(textToTranslate), textToAddAfter));
    }
}
