// Stand-in for Unity's post-processing stack (v1): the profile's colour grading settings are held and
// nothing is drawn.
namespace UnityEngine.PostProcessing
{
    public class ColorGradingModel
    {
        public struct BasicSettings
        {
            public float saturation;
        }

        public struct Settings
        {
            public BasicSettings basic;
        }

        public Settings settings { get; set; } = new Settings { basic = new BasicSettings { saturation = 1f } };
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public ColorGradingModel colorGrading = new ColorGradingModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
