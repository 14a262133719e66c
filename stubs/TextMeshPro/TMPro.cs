// Stand-in for TextMeshPro (TMPro): UI and world labels that keep the text the game sets.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        public bool enableCulling = true;

        public void ClearMesh()
        {
        }
    }
}
