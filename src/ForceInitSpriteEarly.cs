/*
 * Creates the listed EasySprites' sprites during Awake, before their own Start runs, then disables
 * itself.
 */
using UnityEngine;

public class ForceInitSpriteEarly : MonoBehaviour 
{
	public EasySprite[] _sprites;

	private void Awake()
	{
		foreach(EasySprite sprite in _sprites)
		{
			if(sprite._initSpriteAtStart)
				sprite.Start();
			else
				sprite.initSprite(sprite.getSpriteName());
		}

		enabled = false;
	}

}
