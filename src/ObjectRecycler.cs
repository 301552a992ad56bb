using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of copies of one prefab under one parent. A copy is free while it is inactive; users free
/// a copy by deactivating it.
/// </summary>
[Serializable]
public class ObjectRecycler {
	public GameObject prefab;
	/// <summary>
	/// Where new copies go; null leaves them at the top level.
	/// </summary>
	public GameObject parent;

	[NonSerialized]
	List<GameObject> _pool = new List<GameObject>();

	/// <summary>
	/// Keeps the parent set in the Inspector.
	/// </summary>
	public void Init(){
		Init(parent);
	}

	public void Init(GameObject parent){
		this.parent = parent;
	}

	/// <summary>
	/// A free copy, activated; a new one when none is free.
	/// </summary>
	public GameObject nextFree {
		get {
			if (null == _pool)
				_pool = new List<GameObject>();
			GameObject obj = _pool.Find(o => !o.activeSelf);
			if (null == obj) {
				obj = (GameObject)UnityEngine.Object.Instantiate(prefab);
				if (null != parent)
					obj.transform.parent = parent.transform;
				_pool.Add(obj);
			}
			obj.SetActiveRecursively(true);
			return obj;
		}
	}

	public void freeAll(){
		foreach (GameObject obj in _pool)
			obj.SetActiveRecursively(false);
	}
}
