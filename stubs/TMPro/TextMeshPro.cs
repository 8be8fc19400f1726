// Stand-in for TextMeshPro: TMP_Text and TextMeshProUGUI (text value only, no drawing).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [field: SerializeField]
        public virtual string text { get; set; } = string.Empty;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
