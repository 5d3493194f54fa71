using UnityEngine;

// Rebuilds the static batches under this object after a scene was loaded or unloaded.
public class static_batch_script : MonoBehaviour
{
	public static bool cleanBatch;

	void LateUpdate()
	{
		if (cleanBatch)
		{
			cleanBatch = false;
			StaticBatchingUtility.Combine(gameObject);
		}
	}
}
