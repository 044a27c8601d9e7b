/*
 * Base class that runs a subclass's DoStuffOnceExecute from Start, Awake or OnEnable, according
 * to the bit flags in WHEN. If the ALWAYS bit is set, every one of these calls runs it. Otherwise
 * a hook runs it only when its own bit is set, and a per-hook flag stops that hook from running it
 * twice.
 */
using UnityEngine;

public abstract class DoStuffOnce : MonoBehaviour 
{
	[System.FlagsAttribute]
	public enum DoStuffOnce_When
	{
		/// <summary>
		/// Each value has its own bit, so for example START | AWAKE runs the work once in Awake and
		/// once in Start.
		/// </summary>
		ALWAYS	=	1 << 0,
		START	=	1 << 4,
		AWAKE 	=	1 << 8,
		ENABLED	=	1 << 12,
		ALL		=	0,
	}	//when to execute DoStuffOnceExecute()
	
	private bool once_Start = false;
	private bool once_Awake = false;
	private bool once_Enabled = false;
	
	public DoStuffOnce_When WHEN = DoStuffOnce_When.ALWAYS;
	
	/// <summary>
	/// Implement this to tell us what stuff to do, obviously :)
	/// </summary>
	protected abstract void DoStuffOnceExecute();
	
	
	public void Start()
	{
		if((WHEN & DoStuffOnce_When.ALWAYS) == DoStuffOnce_When.ALWAYS)
		{
			DoStuffOnceExecute();
		}
		else if((WHEN & DoStuffOnce_When.START) == DoStuffOnce_When.START	&& !once_Start)
		{
			DoStuffOnceExecute();
			once_Start = true;
		}
	}
	
	public void Awake()
	{
		if((WHEN & DoStuffOnce_When.ALWAYS) == DoStuffOnce_When.ALWAYS)
		{
			DoStuffOnceExecute();
		}
		else if((WHEN & DoStuffOnce_When.AWAKE) == DoStuffOnce_When.AWAKE && !once_Awake)
		{
			DoStuffOnceExecute();
			once_Awake = true;
		}
	}
	
	public void OnEnable()
	{
		if((WHEN & DoStuffOnce_When.ALWAYS) == DoStuffOnce_When.ALWAYS)
		{
			DoStuffOnceExecute();
		}
		else if((WHEN & DoStuffOnce_When.ENABLED) == DoStuffOnce_When.ENABLED && !once_Enabled)
		{
			DoStuffOnceExecute();
			once_Enabled = true;
		}
	}
}
