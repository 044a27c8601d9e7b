/*
 * Creates _numberOfSlots inactive copies of the prefab in Awake, hands them out in rotation, and
 * destroys them all when the component is destroyed. Subclasses change how each copy is made by
 * overriding createObject.
 */
using UnityEngine;

public class ObjectCache : MonoBehaviour
{
	public GameObject _prefabToCache;
	public int _numberOfSlots;
	
	GameObject[] _cache;
	int _index;
	
	
	public void Awake()
	{
		_cache = new GameObject[_numberOfSlots];
		
		for(int i = 0; i < _numberOfSlots; i++)
		{
			GameObject o = createObject();
			_cache[i] = o;
			o.active = false;
		}
		
		enabled = false;
	}
	
	
	public GameObject getAnObject()
	{
		// The index advances before it is read, so the first call returns slot 1. The slot count
		// must be positive, because the modulo divides by it.
		_index = (_index + 1) % _numberOfSlots;
		
		return _cache[_index];
	}
	
	
	public void OnDestroy()
	{
		foreach(GameObject o in _cache)
		{
			Destroy(o);
		}
	}
	
	protected virtual GameObject createObject()
	{
		return Instantiate(_prefabToCache) as GameObject;
	}
}
