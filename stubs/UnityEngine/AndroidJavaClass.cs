// Stand-in for Unity's Android Java bridge (AndroidJavaClass: no Java VM here, calls do nothing) and StaticBatchingUtility (no batching).
namespace UnityEngine
{
	public class AndroidJavaClass
	{
		public AndroidJavaClass(string className) { }
		public void CallStatic(string methodName, params object[] args) { Debug.Log("AndroidJavaClass: " + methodName + " skipped (no Java VM)"); }
	}

	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
