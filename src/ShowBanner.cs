/*
 * Shows an ad banner once the A/B testing instance exists. It waits two frames, then polls every
 * frame until that instance appears, then waits one more frame. The banner is skipped on old
 * devices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShowBanner : MonoBehaviour
{

    private IEnumerator Start()
    {
        yield return null;
        yield return null;
        while (true){
            if (VoodooSauceABTesting.instance != null) {
                break;
            }
            
            yield return null;
        }

        yield return null;

        if (AAUtils.isOldDevice())
        {
            print("&&&&&&&&&&&& VoodooSauce ---> isOldDevice ----> not Show Banner ");
        }
        else
        {
            print("&&&&&&&&&&& VoodooSauce ---> Show Banner ");
            VoodooSauce.ShowBanner(OnBannerDisplayed);
        }


    }

    void OnBannerDisplayed(float f)
    {
        print("&&&&&&&&&&& Banner displayed : f = " + f);

        // The display callback hides the banner again for premium users or old devices.
        if (VoodooSauce.IsPremium() || AAUtils.isOldDevice())
        {
            print("&&&&&&&&&&& Banner HideBanner");
            VoodooSauce.HideBanner();
        }
    }
}
