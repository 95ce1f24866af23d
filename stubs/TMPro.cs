// Stands in for TextMesh Pro (TMPro): TextMeshProUGUI holds its text and colour only.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
}
