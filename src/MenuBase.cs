/*
 * Base class for menus. OnBuild instantiates each listed background prefab from Resources under
 * menu/background as a child. OnRecycle, which also runs on disable, destroys children tagged
 * Recyclable and unloads unused assets.
 */
using UnityEngine;

public class MenuBase : MonoBehaviour {

	public string[] backgroundPrefabNameList;
	
	protected void OnBuild()
	{
		foreach(string prefabName in backgroundPrefabNameList)
		{
			GameObject backgroundPrefab = (GameObject) Instantiate(Resources.Load("menu/background/" + prefabName, typeof(GameObject)));
			backgroundPrefab.transform.parent = transform;
		}		
	}
	
	void OnDisable ()
	{
		OnRecycle();
	}
	
	protected void OnRecycle()
	{
		foreach(Transform child in transform)
		{
			if(child.tag == "Recyclable")
			{
				Destroy(child.gameObject);
				Resources.UnloadUnusedAssets();
			}
		}
	}
}
