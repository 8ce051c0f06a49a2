// Stand-in for Unity's UI components: only the values that the scripts read and set.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class Slider : Component
    {
        float current = 1;

        public float value
        {
            get => current;
            set => current = Math.Clamp(value, 0f, 1f);
        }
    }
}
