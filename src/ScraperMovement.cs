/*
 * Bounces the scraper and moon scrollers between two x bounds by negating both speeds when the
 * scraper reaches _boundLeft or _boundRight, so the two always reverse together.
 */
using UnityEngine;

public class ScraperMovement : MonoBehaviour
{
	public WrapScrollMovement _scraper;
	public WrapScrollMovement _moon;
	public float _boundLeft;
	public float _boundRight;

	private bool _movingLeft = true;
	
	void Update() 
	{
		float xPosition = _scraper.transform.position.x;
		// The _movingLeft flag makes each bound flip the speeds only once. Without it the sign
		// would toggle every frame while the scraper stays past the bound.
		if( xPosition >= _boundRight && _movingLeft == false )
		{
			_scraper._speed *= -1;
			_moon._speed *= -1;
			_movingLeft = true;
		}
		else if( xPosition <= _boundLeft && _movingLeft == true )
		{
			_scraper._speed *= -1;
			_moon._speed *= -1;
			_movingLeft = false;
		}
	}
}
