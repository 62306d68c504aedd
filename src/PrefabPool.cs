using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of prefab instances, kept inactive. The get/return actions are EventDelegates called with the object.
/// Objects destroyed meanwhile (scene change) are dropped, never handed out.
/// </summary>
public class PrefabPool
{
	GameObject prefab;
	List<GameObject> pool = new List<GameObject>();
	EventDelegate getAction;
	EventDelegate returnAction;

	public PrefabPool(GameObject prefab)
	{
		this.prefab = prefab;
	}

	public void SetGetAction(EventDelegate action)
	{
		getAction = action;
	}

	public void SetReturnAction(EventDelegate action)
	{
		returnAction = action;
	}

	public void ExpandPool(int count)
	{
		for (int i = 0; i < count; ++i)
		{
			GameObject go = Object.Instantiate(prefab);
			go.SetActive(false);
			pool.Add(go);
		}
	}

	public GameObject Get(Transform parent, bool worldPositionStays)
	{
		GameObject go = null;
		while (go == null && pool.Count > 0)
		{
			go = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
		}
		if (go == null)
			go = Object.Instantiate(prefab);

		go.transform.SetParent(parent, worldPositionStays);
		Run(getAction, go);
		return go;
	}

	public void ReturnItem(GameObject go)
	{
		Run(returnAction, go);
		go.SetActive(false);
		pool.Add(go);
	}

	static void Run(EventDelegate action, GameObject go)
	{
		if (action == null)
			return;
		action.parameters[0].value = go;
		action.Execute();
	}
}
