/*
 * This object turns off text culling once at wake-up, then hides itself and empties its text mesh
 * whenever ListenerManager raises the fade-in-end event.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace TalroDor.Boing
{
    public class PoolManagerElementTextMeshProScore : MonoBehaviour
    {
        #region Variables

        public TextMeshPro textMeshPro;

        #endregion

        private void Awake()
        {
            textMeshPro.enableCulling = false;
            ListenerManager.onAnimFadeInEnd.AddListener(onAnimFadeInEnd);
        }

        private void onAnimFadeInEnd()
        {
            gameObject.SetActive(false);
            // Only the rendered geometry is cleared here; the text string itself is not changed.
            textMeshPro.ClearMesh();
        }
    }
}
