using UnityEngine;

namespace TalroDor.Boing.Bonus
{
  /// <summary>
  /// Bonus ramassable : prévient le jeu quand il est collecté puis se désactive
  /// </summary>
  public class Bonus : MonoBehaviour, ICollision
  {

    public Collider m_collider;


    void OnEnable()
    {
      // Resets to the same height on both enable and disable, so a pooled bonus always reappears
      // in place.
      transform.localPosition = Vector3.up * 0.14f;
      m_collider.enabled = true;
    }

    void OnDisable()
    {
      transform.localPosition = Vector3.up * 0.14f;
      m_collider.enabled = false;
    }

    public bool DOOnTriggerEnter()
    {
      // The collider is turned off before notifying so a second trigger in the same frame cannot
      // collect it twice.
      m_collider.enabled = false;
      ListenerManager.onCollectBonus();
      gameObject.SetActive(false);

      return false;
    }

  }
}
