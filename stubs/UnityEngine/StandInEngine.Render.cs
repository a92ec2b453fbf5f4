// Stand-in for the Unity engine: host-side settings for rendering and physics (camera image, layer names, animator time).
using UnityEngine;

namespace StandIn
{
    public static partial class Engine
    {
        static Color[] s_image;
        static int s_imageWidth, s_imageHeight;

        // The camera image fills the whole screen, scaled; pixels row by row from the bottom left.
        public static void SetCameraImage(int width, int height, Color[] pixels)
        {
            s_imageWidth = width;
            s_imageHeight = height;
            s_image = pixels;
        }

        public static void SetCameraImage(Color color) => SetCameraImage(1, 1, new[] { color });

        internal static Color ScreenPixel(int x, int y)
        {
            int w = Screen.width, h = Screen.height;
            if (s_image == null || x < 0 || y < 0 || x >= w || y >= h) return Color.black;
            return s_image[y * s_imageHeight / h * s_imageWidth + x * s_imageWidth / w];
        }

        public static void SetLayer(int layer, string name) => LayerMask.s_names[layer] = name;

        public static void SetAnimatorTime(Animator animator, float normalizedTime, int layer = 0) => animator.SetTime(layer, normalizedTime);
    }
}
