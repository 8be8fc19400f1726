// Stand-in for Unity UI: Graphic, Image, RawImage, Text, Shadow and Outline (values only, no drawing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Setting color here only stores it, while Unity's Graphic also marks itself dirty for redraw.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        [field: SerializeField]
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        [field: SerializeField]
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        [field: SerializeField]
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        [field: SerializeField]
        public virtual string text { get; set; } = string.Empty;
    }

    public class Shadow : UIBehaviour
    {
        [field: SerializeField]
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }
}
