/*
 * Forwards every ILimitedObject call to limitedScript, which must implement that interface. The
 * cast happens on first use and is cached, so a later change to limitedScript is not seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectLimiter : MonoBehaviour, ILimitedObject
{
	public MonoBehaviour limitedScript;


	private ILimitedObject _limitedObject;
	public ILimitedObject limitedObject
	{
		get
		{
			if(_limitedObject == null)
			{
				// Throws InvalidCastException when limitedScript doesn't implement ILimitedObject.
				_limitedObject = (ILimitedObject)limitedScript;
			}
			return _limitedObject;
		}
	}

	public List<GameObject> listObj { get { return limitedObject.listObj; } set { limitedObject.listObj = value; } }

	public void Set()
	{
		limitedObject.Set();
	}

	public void Set(int _count)
	{
		limitedObject.Set(_count);
	}

	public void ClearSet()
	{
		limitedObject.ClearSet();
	}

	public void Spawn()
	{
		limitedObject.Spawn();
	}

	public void Spawn(int _count)
	{
		limitedObject.Spawn(_count);
	}

	public void ClearSpawn()
	{
		limitedObject.ClearSpawn();
	}
}
