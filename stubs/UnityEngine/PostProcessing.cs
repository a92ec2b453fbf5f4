// Stand-in for the Unity engine packages: post-processing profile models that hold their settings (UnityEngine.PostProcessing); SpatialTracking and SocialPlatforms namespaces.
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
        public BloomModel bloom = new BloomModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public GrainModel grain = new GrainModel();
    }

    [Serializable]
    public abstract class PostProcessingModel
    {
        public bool enabled;
    }

    [Serializable] public class AntialiasingModel : PostProcessingModel { }
    [Serializable] public class AmbientOcclusionModel : PostProcessingModel { }
    [Serializable] public class ColorGradingModel : PostProcessingModel { }
    [Serializable] public class GrainModel : PostProcessingModel { }

    [Serializable]
    public class BloomModel : PostProcessingModel
    {
        public Settings settings;

        [Serializable]
        public struct BloomSettings
        {
            public float intensity, threshold, softKnee, radius;
        }

        [Serializable]
        public struct Settings
        {
            public BloomSettings bloom;
        }
    }
}

// Imported by src but nothing in them is used; a type makes the namespace exist.
namespace UnityEngine.SpatialTracking { static class Imported { } }
namespace UnityEngine.SocialPlatforms { static class Imported { } }
