// Stand-in for Unity's PostProcessing stack (UnityEngine.PostProcessing): the behaviour keeps its profile; no effect is drawn.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingProfile : ScriptableObject { }

	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}
}
