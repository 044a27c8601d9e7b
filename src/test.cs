/*
 * Stores a GUIText statically at Awake so static log can replace its text.
 */
using UnityEngine;

public class test : MonoBehaviour	
{
	public GUIText	_gtext;
	
	public void Awake()
	{
		_sgtext = _gtext;
	}
	private static GUIText _sgtext;
	
	public static void log(string text)
	{
		_sgtext.text = text + "\n";
	}
	
	public void Update () 
	{
	}
}
