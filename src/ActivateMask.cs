using UnityEngine;
using UnityEngine.UI;

public class ActivateMask : MonoBehaviour
{
  public Mask mask;
  public bool enabledMe = true;

  // Start is called before the first frame update
  void Start()
  {

    // Falls back to a Mask on this object when none was assigned in the inspector.
    if (mask == null)
    {
      mask = GetComponent<Mask>();
    }
    // With no mask at all, the component does nothing.
    if (mask == null)
    {
      return;
    }
    mask.enabled = enabledMe;

  }
}
