/*
 * When clicked, builds a random prefilled social-media post and opens it in the system browser
 * through a web compose address. Depending on _didYouKnow, the text is either one of five gameplay
 * tips or a praise message with one of four random words. It always ends with a link and is
 * URL-escaped before opening.
 */
using UnityEngine;

public class TwitterOpener : ClickableItem 
{
	public bool _didYouKnow;
	
	protected override void select() 
	{
		string actionLink = "http://mobile.twitter.com/home?status=";
		string tweet = string.Empty;
		if( _didYouKnow )
		{
			// Random.Range with ints excludes the upper bound, so this yields 0 through 4 and the
			// default branch is never taken.
			int randomIndex = Random.Range(0, 5);
			switch( randomIndex )
            {
				case 0:
					tweet += "Did you know that in #RobyTumbler you can jump either by tapping the screen or by swiping Roby?";
				break;
				case 1:
					tweet += "Did you know that if you beat the level par in #RobyTumbler you get 1,000 extra points?";
				break;
				case 2:
					tweet += "Did you know that in #RobyTumbler you can reroute jumps by swiping Roby mid-jump?";
				break;
				case 3:
					tweet += "Did you know that in #RobyTumbler you can stick treasures to gum to collect them easier?";
				break;
				case 4:
					tweet += "Did you know that the gravity is re-calibrated between stages in #RobyTumbler?";
				break;
				default:
					tweet += "Did you know that in #RobyTumbler you can jump either by tapping the screen or by swiping Roby?";
				break;
			}
			tweet += " @QuavoLio";
		}
		else
		{
			string review = "AWESOME";
			// Yields 0 to 3, so every draw replaces the initial word; the initial value would
			// survive only through the default branch, which this range never reaches.
			int randomIndex = Random.Range(0, 4);
			switch( randomIndex )
            {
				case 0:
					review = "SOOO COOL";
				break;
				case 1:
					review = "SUPER NICE";
				break;
				case 2:
					review = "CRAZY";
				break;
				case 3:
					review = "DELICIOUS";
				break;
				default:
				break;
			}
			tweet += "Dear @QuavoLio, I am just taking a break from playing #RobyTumbler to tell you that it is "+review+"!";
		}
		
		tweet += " http://fanpage.example/game";//facebook link
		
		// Escaping lets spaces, hash signs and other symbols pass intact as the status query
		// value.
		actionLink += WWW.EscapeURL(tweet);
        Application.OpenURL(actionLink);
	}
}
