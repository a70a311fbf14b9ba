// Stand-ins for two outside plug-ins, not the plug-ins themselves: the outline effect (cakeslice.Outline) and
// SleekRender's post-processing. They keep the values that the game sets and draw nothing.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
        public int color;
    }
}

namespace SleekRender
{
    public class SleekRenderSettings : Object
    {
    }

    public class SleekRenderPostProcess : MonoBehaviour
    {
        public SleekRenderSettings settings;
    }
}
