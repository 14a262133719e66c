/*
 * While enabled, pulses the scale between 1 and 1.2 every 0.3 s, ignoring time scale. Resets it
 * and stops the tween when disabled.
 */
using DG.Tweening;
using UnityEngine;

public class AnimateGiftPanelImage : MonoBehaviour
{

  private void OnEnable()
  {
    transform.localScale = Vector2.one;
    transform.DOScale(Vector2.one * 1.2f, 0.3f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
  }

  private void OnDisable()
  {
    transform.localScale = Vector2.one;
    transform.DOKill();
  }

}
