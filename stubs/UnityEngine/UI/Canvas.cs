// Stand-in for Unity: Canvas and RectTransform (values only, no layout).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        // Stand-in: set by the content, since nothing lays the UI out.
        [field: SerializeField]
        public Rect rect { get; set; }
    }

    public class Canvas : Behaviour
    {
        [field: SerializeField]
        public float scaleFactor { get; set; } = 1f;
    }
}
