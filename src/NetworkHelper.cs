/*
 * Sends form-encoded POST requests in a coroutine and reports the result through two static
 * delegates that all instances share, so callers assign Success and Error before calling POST.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkHelper : MonoBehaviour
{
	public delegate void OnSuccess(string response);
	public static OnSuccess Success;
	public delegate void OnError(string error);
	public static OnError Error;

	public void POST(string url, Dictionary<string, string> post) {
		WWWForm form = new WWWForm();
		
		foreach (KeyValuePair<string, string> postArg in post)
		{
			form.AddField(postArg.Key, postArg.Value);
		}
		
		StartCoroutine(WaitForRequest(url, form));
	}
	
	IEnumerator WaitForRequest(string url, WWWForm form)
	{
		WWW www = new WWW(url, form);
		yield return www;
		
		// A non-null error string sends it to Error; otherwise the response body goes to Success.
		if (www.error != null)
		{
			Error (www.error);
		}
		else
		{
			Success (www.text);
		}
	}
}
