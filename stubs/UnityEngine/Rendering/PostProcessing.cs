// Stand-in for the post-processing stack (not rebuilt here): the profile keeps which effects are on; no image effect runs.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingModel
    {
        public bool enabled;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public PostProcessingModel screenSpaceReflection = new PostProcessingModel();
        public PostProcessingModel ambientOcclusion = new PostProcessingModel();
        public PostProcessingModel antialiasing = new PostProcessingModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
