/*
 * Blanks the attached TextMeshProUGUI text each time ListenerManager raises its scene-loaded
 * event.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ResetTextWhenSceneLoaded : MonoBehaviour
{
    private void Start()
    {
        ListenerManager.onSceneLoaded.AddListener(OnSceneLoaded);
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the event from calling into a destroyed object.
        ListenerManager.onSceneLoaded.RemoveListener(OnSceneLoaded);
    }

    void OnSceneLoaded()
    {
        GetComponent<TextMeshProUGUI>().SetText(string.Empty);
    }
}
