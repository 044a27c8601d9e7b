using UnityEngine;

 public class ExitOnBack : MonoBehaviour
 {
	// adding this because back button usually goes straight to exit, and has confused buyers 
	// set to 0 if you want immediate exit
	public float RequiredHoldTimeSecs = 2f; 
	private float holdTimer; 
	
	public void Start() { 
		holdTimer = 0f; 
	}
	
	public void LateUpdate ()
    {
        if (Input.GetKey(KeyCode.Escape))
		{ 
			if (RequiredHoldTimeSecs > 0f) 
			{ 
				holdTimer += Time.deltaTime; 
				if (holdTimer >= RequiredHoldTimeSecs) 
				{ 
					Quit(); 
				} 
			} 
			else 
			{ 
				Quit(); 
			} 
		} 
		else 
		{ 
			holdTimer = 0f; 
			// immediate quit if needed
			if (RequiredHoldTimeSecs == 0f && 
				Input.GetKeyDown(KeyCode.Escape)) 
			{ 
				Quit(); 
			} 
		} 
	}
    
    private void Quit ()
	{
		Resources.UnloadUnusedAssets();
		System.Threading.Thread.Sleep(0);
		System.GC.Collect();
		System.Threading.Thread.Sleep(0);
		
		Application.Quit();
	}
 }
