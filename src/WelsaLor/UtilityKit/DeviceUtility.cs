using UnityEngine;

namespace WelsaLor.UtilityKit
{
    /// <summary>
    /// Container class for reporting device information
    /// </summary>
    public static class DeviceUtility
    {
        /// caches the screen's aspect ratio
        static float screenLandscapeAspectRatio = -1f;

        /// <summary>
        /// Change resolution on run-time to reduce render workload.  This may be appropriate for gracefully handling low frame-rates.
        /// </summary>
        public static void ChangeResolutionForPerformance(int targetMinResolution)
        {
            // only do this at all if the targetMinResolution is less than our minimum dimension
            if (targetMinResolution < Mathf.Min(Screen.width, Screen.height))
            {
                // cache the aspect ratio if this is the first time we've called this
                if (screenLandscapeAspectRatio == -1f)
                {
                    // Long side over short side, so the ratio is the same in either orientation;
                    // 2400x1080 gives about 2.22. It is cached once because later calls see the
                    // lowered size.
                    float width = Mathf.Max(Screen.width, Screen.height);
                    float height = Mathf.Min(Screen.width, Screen.height);
                    screenLandscapeAspectRatio = width / height;
                }

                // calculate the width and height of the screen for our target aspect ratio
                // remember that the aspect ratio in portrait mode is actually height / width
                // and our targetMinResolution is the minimum possible resolution (either width or height)
                int targetWidth, targetHeight;
                // The outer check compares against the current size, so a later call cannot raise
                // the resolution back up.
                if (Screen.width > Screen.height)
                {
                    // A target of 720 with ratio 2.22 gives 1600x720.
                    targetWidth = Mathf.RoundToInt(targetMinResolution * screenLandscapeAspectRatio);
                    targetHeight = targetMinResolution;
                }
                else
                {
                    targetWidth = targetMinResolution;
                    // In portrait the ratio scales the height instead, giving 720x1600.
                    targetHeight = Mathf.RoundToInt(targetMinResolution * screenLandscapeAspectRatio);
                }

                // change resolution
                Screen.SetResolution(targetWidth, targetHeight, Screen.fullScreen);
            }
        }
    }
}
