using UnityEngine;
using System.Collections.Generic;
using System.Threading;


/*	
	This script is used to resolve the draw layer issue with sprites.
	This works because the first and second lists are allocated before their sprites are initd
	This means we can mess with the draw layers while the sprite are setted up, which will result them to be ordered
	in a very specific / certain way.
	
*/


public class SpriteCertainOrderInitHax : MonoBehaviour
{
	public bool		_forceLayer;
	public int		_forceLayer_first;
	public List<EasySprite> _first = new List<EasySprite>();
	public int		_forceLayer_second = 1;
	public List<EasySprite> _second = new List<EasySprite>();

	public bool		_forceInitialOffsetZ;
	public float	_forceInitialOffsetZ_first = -0.5f;
	public float	_forceInitialOffsetZ_second = 0.5f;

	private bool	_once;

	public void Start()
	{
		if(_once)
			return;
		
		if(_first != null && _first.Count > 0)
			_first.ForEach(s => { if(s != null) s._initSpriteAtStart = false; });
		
		if(_second != null && _second.Count > 0)
			_second.ForEach(s => { if(s != null) s._initSpriteAtStart = false; });
	}
	
	void LateUpdate()
	{
		if(_once)
			return;
		
		bool isSortNeeded = false;
		
		if(_first != null && _first.Count > 0)
		{
			isSortNeeded = true;
			_first.ForEach(s => 
			{
				if(s != null)
				{
					if(_forceLayer)
						s._drawLayer = _forceLayer_first;
					
					if(_forceInitialOffsetZ)
						s._initialOffset.z = _forceInitialOffsetZ_first;
				
					s.initSprite(s.getSpriteName());
				}
			});
			Thread.Sleep(0); // Slow it down a bit
		}
	
		if(_second != null && _second.Count > 0)
		{
			isSortNeeded = true;
			_second.ForEach(s => 
			{
				if(s != null)
				{
					if(_forceLayer)
						s._drawLayer = _forceLayer_second;

					if(_forceInitialOffsetZ)
						s._initialOffset.z = _forceInitialOffsetZ_second;
					
					s.initSprite(s.getSpriteName());
				}
			});
			Thread.Sleep(0);
		}
		
		if(isSortNeeded)
			SpriteLoader.sortDrawingOrder();
		
		_once = true;
		
		enabled = false;
	}
	
	public void Reset()
	{
		_once = false;
		enabled = true;
	}
	
	public void OnEnable()
	{
		Reset();
	}
	
	public void	Clear()
	{
		if(_first != null && _first.Count > 0)
			_first.Clear();
		
		if(_second != null && _second.Count > 0)
			_second.Clear();
	}
}
