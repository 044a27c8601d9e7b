/*
 * A popup with a caption and a message, read from children named "Background", "Caption" and
 * "Message". Init looks up those children once, sets both texts and shows the dialog. It also
 * starts a timer that Update advances until Close runs after maxDisplayTime. Close hides the
 * dialog and drops the cached references, so the next Init looks them up again.
 */
using UnityEngine;


public class WaitForPurchaseDialog : MonoBehaviour
{
	GameObject background;
	TextMesh captionText;
	TextMesh messageText;
	
	bool hasInit = false;
	
	bool willBeDestroyed = false;
	float destroyTimer = 0;
	public float maxDisplayTime = 8;
	

	void Start()
	{
		
	}
	
	void Update()
	{
		if(willBeDestroyed)
		{
			destroyTimer += Time.deltaTime;
			if(destroyTimer >= maxDisplayTime)
			{
				Close(false);
			}
		}
	}
	
	public void Init( Vector3 pos, string caption = "Connecting. . .", string message = "" , bool show = true )
	{
		// If any child or TextMesh is missing, Init logs an error and returns before setting
		// texts. hasInit then stays false, so the lookup is retried on the next call.
		if(!hasInit)
		{
			{	Transform t = gameObject.transform.Find("Background"); background = (t == null) ? null : t.gameObject; }
			if(background == null)
			{
				Debug.LogError("WaitForPurchaseDialog failed to find GameObject named \"Background\"");
				return;
			}
			
			// CAPTION
			{	Transform t = gameObject.transform.Find("Caption");
				GameObject caption_go = (t == null) ? null :  t.gameObject;
					
				if(t == null || caption_go == null)
				{
					Debug.LogError("WaitForPurchaseDialog failed to find GameObject named \"Caption\"");
					return;
				}
				captionText = caption_go.gameObject.GetComponent<TextMesh>();
			}
			if(captionText == null)
			{
				Debug.LogError("WaitForPurchaseDialog failed to find GameObject named \"Caption\"");
				return;
			}
			
			
			// MESSAGE
			{	Transform t = gameObject.transform.Find("Message");
				GameObject message_go = (t == null) ? null : t.gameObject;
				
				if(t == null || message_go == null)
				{
				
					Debug.LogError("WaitForPurchaseDialog failed to find GameObject named \"Message\"");
					return;
				}
				
				messageText = message_go.gameObject.GetComponent<TextMesh>();
			}
			if(messageText == null)
			{
				Debug.LogError("WaitForPurchaseDialog failed to find GameObject named \"Caption\"");
				return;
			}
			
			hasInit = true;
		}
		
		captionText.text = caption;
		messageText.text = message;
		
		gameObject.SetActiveRecursively(show);
		
		// Every Init arms the timeout, so the dialog closes after maxDisplayTime seconds (8 by
		// default) unless Close is called first.
		willBeDestroyed = true;
	}
	
	public void Show()
	{
		gameObject.SetActiveRecursively(true);
	}
	
	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	public void Close(bool destroy = false)
	{
		Hide();
		
		hasInit = false;
		
		background = null;
		
		captionText = null;
		
		messageText = null;
		
		destroyTimer = 0;
		willBeDestroyed = false;
		
		if(destroy)
		{
			// Destroy(this) removes only this component; the GameObject stays.
			Destroy(this);
		}
	}
	
	/// <summary>
	/// Needs a completed Init, because Close sets the TextMesh references to null.
	/// </summary>
	public void SetCaptionText (string text)
	{
		captionText.text = text;
	}
	
	public void SetMessageText(string text)
	{
		messageText.text = text;
	}
	
	
	// Methods for initializing the text directly to be closed automatically after few secods
	public void BeginAutoDestruct( string caption, string msg, float showForSeconds = 3f)
	{
		SetCaptionText(caption);
		
		willBeDestroyed = true;
		// Starting the timer part-way makes it reach maxDisplayTime after showForSeconds, e.g. 8 -
		// 3 = 5 closes the dialog 3 s later.
		destroyTimer = maxDisplayTime - showForSeconds;
	}
}
