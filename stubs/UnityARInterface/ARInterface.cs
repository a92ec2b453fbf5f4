// Stand-in for the AR device SDK (UnityARInterface): the device interface with its planes and light estimate, set by StandIn.ARDevice.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityARInterface
{
    public struct BoundedPlane
    {
        public string id;
        public Vector3 center;
        public Vector2 extents;
        public Quaternion rotation;
    }

    public class ARInterface
    {
        [Flags]
        public enum LightEstimateCapabilities { None = 0, AmbientIntensity = 1 << 0, AmbientColorTemperature = 1 << 1 }

        public struct LightEstimate
        {
            public LightEstimateCapabilities capabilities;
            public float ambientIntensity;
            public float ambientColorTemperature;
        }

        public static Action<BoundedPlane> planeAdded;
        public static Action<BoundedPlane> planeUpdated;
        public static Action<BoundedPlane> planeRemoved;

        static readonly ARInterface s_interface = new ARInterface();
        internal readonly Dictionary<string, BoundedPlane> _planes = new Dictionary<string, BoundedPlane>();
        internal LightEstimate _estimate;
        internal bool _lightEstimation = true;
        internal bool _planeDetection = true;

        public bool IsRunning { get; internal set; } = true;

        /// <summary>
        /// Always hands back the one instance built at startup, whereas Unity's AR interface picks
        /// an implementation for the platform it runs on.
        /// </summary>
        public static ARInterface GetInterface() { return s_interface; }
        public LightEstimate GetLightEstimate() { return _estimate; }
        public bool GetLightEstimationState() { return _lightEstimation; }
    }
}
