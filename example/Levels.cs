using UnityEngine;

public static partial class Scene
{
	/// <summary>The level prefabs, registered at Resources "level/name".</summary>
	static GameObject[] LevelPrefabs()
	{
		return new GameObject[0];
	}

	static GameManager.GamePrefabWeakReference[] SceneObjectPrefabs()
	{
		return new GameManager.GamePrefabWeakReference[0];
	}
}
