using UnityEngine;

// Instantiates the given mesh prefab as this object's child, replacing the one made before.
public class PrefabLoader : MonoBehaviour
{
	[SerializeField]
	GameObject _prefab;
	GameObject loaded;

	public GameObject prefab
	{
		get { return _prefab; }
		set
		{
			_prefab = value;
			Load();
		}
	}

	void Start()
	{
		if (loaded == null)
			Load();
	}

	void Load()
	{
		if (loaded)
			Destroy(loaded);
		loaded = _prefab ? Instantiate(_prefab, transform, false) : null;
	}
}
