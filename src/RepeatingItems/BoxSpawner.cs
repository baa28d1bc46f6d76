/*
 * Fills parentSpawn with a grid of prefab copies and shows or hides them by count, tracking them
 * in listObj for ILimitedObject. Spawn builds the grid at once, capped by a count where -1 means
 * no cap. SpawnIC builds the whole grid one box every 0.1 seconds. Both clear the old boxes first,
 * and Set then activates the first N.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BoxSpawner : MonoBehaviour, ILimitedObject
{
	public GameObject prefab;
	public Transform parentSpawn;
	public int countCurrent;
	public int countMax = -1;
	public Vector3 limits = new Vector3(3, 3, 3);
	public Vector3 boxSpacing = new Vector3(0.5f, 0.3f, 0.5f);


	private List<GameObject> listObj = new List<GameObject>();
	List<GameObject> ILimitedObject.listObj { get { return listObj; } set { listObj = value; } }


	private WaitForSeconds tempWFS = new WaitForSeconds(0.1f);



	#region basic
	public void Spawn()
	{
		Spawn(countMax);
	}

	public void Spawn(int _count)
	{
		ClearSpawn();
		int count = _count;
		int curCount = 0;
		for (int i = 0; i < limits.x; i++)
		{
			for (int j = 0; j < limits.y; j++)
			{
				for (int k = 0; k < limits.z; k++)
				{
					// Boxes fill with k changing fastest: limits 3,3,3 with Spawn(5) gives
					// [0:0:0], [0:0:1], [0:0:2], [0:1:0], [0:1:1]; a count of -1 makes all 27.
					if ((count == -1) || (curCount < count))
					{
						curCount++;

						GameObject newGO = Instantiate(prefab);
						newGO.transform.parent = parentSpawn;
						newGO.name = string.Format("{0}[{1}:{2}:{3}]", prefab.name, i, j, k);
						newGO.transform.position = GetSpawnPoint(parentSpawn.position, i, j, k);

						listObj.Add(newGO);
					}
				}
			}
		}
	}

	public void ClearSpawn()
	{
		// An empty list is rebuilt by Get from child names, so earlier boxes that are no longer
		// listed are still removed.
		if (listObj.Count == 0)
		{
			Get();
		}
		if (listObj.Count > 0)
		{
			for (int i = 0; i < listObj.Count; i++)
			{
				// Destroy can't be used outside play mode, so the editor path uses
				// DestroyImmediate.
				if (Application.isPlaying)
				{
					Destroy(listObj[i]);
				}
				else
				{
					DestroyImmediate(listObj[i]);
				}
			}
		}
		listObj = new List<GameObject>();
	}

	public void Set()
	{
		Set(countCurrent);
	}

	public void Set(int _count)
	{
		for (int i = 0; i < listObj.Count; i++)
		{
			// Activates only indices below _count: with 5 boxes, Set(2) shows two and hides three.
			listObj[i].SetActive((i < _count));
		}
	}

	public void ClearSet()
	{
		for (int i = 0; i < listObj.Count; i++)
		{
			listObj[i].SetActive(false);
		}
	}

	Vector3 GetSpawnPoint(Vector3 startPoint, int x, int y, int z)
	{
		return new Vector3(
				startPoint.x + x * boxSpacing.x,
				startPoint.y + y * boxSpacing.y,
				startPoint.z + z * boxSpacing.z);
	}


	public void Get()
	{
		// Includes this object's own transform and, as the default overload does, skips inactive
		// children.
		Transform[] trns = GetComponentsInChildren<Transform>();
		if (trns.Length > 1)
		{
			listObj = new List<GameObject>();
		}
		for (int i = 0; i < trns.Length; i++)
		{
			if (trns[i].name.Contains(prefab.name))
			{
				listObj.Add(trns[i].gameObject);
			}
		}
	}
	#endregion

	#region coroutine
	public void SpawnIC()
	{
		StartCoroutine(SpawnI());
	}

	private IEnumerator SpawnI()
	{
		ClearSpawn();
		for (int x = 0; x < limits.x; x++)
		{
			for (int y = 0; y < limits.y; y++)
			{
				for (int z = 0; z < limits.z; z++)
				{
					GameObject newGO = Instantiate(prefab);
					newGO.transform.parent = parentSpawn;
					newGO.name = string.Format("{0}[{1}:{2}:{3}]", prefab.name, x, y, z);
					// Unlike Spawn, positions are local to parentSpawn and no count cap applies.
					newGO.transform.localPosition = GetSpawnPoint(Vector3.zero, x, y, z);

					listObj.Add(newGO);

					yield return tempWFS;
				}
			}
		}
	}
	#endregion
}
