/*
 * Starts an asynchronous load of the scene named by sceneToLoad when the component starts, and
 * logs once that load completes.
 */
using UnityEngine;
using System.Collections;

public class BackgroundLoader : MonoBehaviour
{
	public string sceneToLoad = string.Empty;
	private AsyncOperation asyncOp;
	
	private void Start()
	{
		StartCoroutine(StartLoading());
	}
	
	private IEnumerator StartLoading()
	{
		asyncOp = Application.LoadLevelAsync(sceneToLoad);
		yield return asyncOp;
		Debug.Log("done loading \"" + sceneToLoad + "\"");
	}
}
