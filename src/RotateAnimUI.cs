/*
 * Swings this UI element back and forth around its Z axis with DOTween. Enabling snaps it to
 * rotate_from and starts an endless loop toward rotate_to, and disabling kills every tween on the
 * RectTransform.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class RotateAnimUI : MonoBehaviour
{
    public RotateMode       rotateMode;
    public TextMeshProUGUI  tmPro;
    public float            rotate_from = 6;
    public float            rotate_to   = -6;
    public Ease             ease        = Ease.Linear;
    public LoopType         loopType    = LoopType.Yoyo;
    public float            duration    = 1;
    
    private void OnEnable()
    {
        // The start angle is set again on each enable, so the loop never starts from wherever the
        // last tween stopped.
        GetComponent<RectTransform>().eulerAngles = Vector3.forward * rotate_from;
        GetComponent<RectTransform>()
            .DOLocalRotate(Vector3.forward * rotate_to, duration, rotateMode)
            .SetLoops(-1, loopType)
            .SetEase(ease);
    }

    private void OnDisable()
    {
        GetComponent<RectTransform>().DOKill();
    }
}
