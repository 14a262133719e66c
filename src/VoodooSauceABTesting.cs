/*
 * Waits until Debug.isInit is set, then turns the CONTINUE_DELAY and KEEP_COMBO_COUNT flags on
 * Debug.instance on or off from the player's A/B test cohort.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class VoodooSauceABTesting : MonoBehaviour
{
    public static VoodooSauceABTesting instance;
    [SerializeField] private string m_COHORT;
    private string COHORT
    {
        get
        {
            // The cached value is cleared first, so every read asks VoodooSauce again; a null
            // cohort becomes "None / Control".
            m_COHORT = string.Empty;
            if (string.IsNullOrEmpty(m_COHORT))
            {
                m_COHORT = VoodooSauce.GetPlayerCohort() == null ? "None / Control" : VoodooSauce.GetPlayerCohort();
            }
            return m_COHORT;
        }
    }

    private void Awake()
    {
        print("____ AB TEST AWAKE");
    }

    private IEnumerator Start()
    {
        while (!Debug.isInit)
        {
            yield return null;
        }

        DOSetup();
        instance = this;
        DOSetup();
    }
    void DOSetup()
    {
        SetupDebug();
    }

    void SetupDebug()
    {
        // Release builds first reset both flags, so only a matching cohort turns one on.
        if (!Debug.isDebugBuild && !Application.isEditor)
        {
            Debug.instance.CONTINUE_DELAY = false;
            Debug.instance.KEEP_COMBO_COUNT = false;
        }
        if (COHORT == "CONTINUE_DELAY")
        {
            Debug.instance.CONTINUE_DELAY = true;
        }
        // keep the combo
        if (COHORT == "KEEP_COMBO_COUNT")
        {
            Debug.instance.KEEP_COMBO_COUNT = true;
        }
    }
}
