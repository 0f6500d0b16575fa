// Stand-in for the cakeslice outline effect: it holds the outline colours and draws nothing.
using UnityEngine;

namespace cakeslice
{
    public class OutlineEffect : MonoBehaviour
    {
        public Color lineColor0 = Color.red;
        public Color lineColor1 = Color.green;
    }

    public class Outline : MonoBehaviour
    {
        public int color;
    }
}
