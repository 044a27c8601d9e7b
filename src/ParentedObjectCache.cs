/*
 * Works like ObjectCache, but each copy is created as a child of _parentToChildObjectUnder.
 */
using UnityEngine;

public class ParentedObjectCache : ObjectCache
{
	public Transform _parentToChildObjectUnder;
       
    protected override GameObject createObject()
    {
      GameObject o = Instantiate(_prefabToCache) as GameObject;
		o.transform.parent = _parentToChildObjectUnder;
		return o;
    }
}
