// Stand-in for the "Outline Effect" asset (namespace cakeslice): values only, no drawing.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
        // Index into the OutlineEffect's line colours.
        public int color;
    }

    public class OutlineEffect : MonoBehaviour
    {
        public float lineThickness = 1f;
    }
}
