/*
 * Awake destroys the button's own GameObject, so it never stays in the scene.
 */
using UnityEngine;

public class SocialOpener : ClickableButton
{
	public enum SocialOpenerTask
	{
		ACHIVEMENTS,
		LEADERBOARD,
	}
	
	
	public SocialOpenerTask _task = SocialOpenerTask.ACHIVEMENTS;

	
	public void Awake()
	{
		Destroy(gameObject);
	}
}
