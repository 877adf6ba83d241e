using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

public partial class LevelManager : MonoBehaviour {

/// <summary>
/// Coroutine: asks the game server for the Facebook friends' records and hands its reply to
/// callback; getMissionRecord also asks for the current mission's scores. On a transport error the
/// callback gets the literal string "null", not a null reference, so callers must compare text.
/// </summary>
public IEnumerator GetFriendsRecords(OnResponse callback, bool getMissionRecord)
{
	string serializedFriends = Json.Serialize (friends);
	string url = "https://game-server.example/test_api.php";
	
	WWWForm form = new WWWForm();
	
	form.AddField("remote_ids",serializedFriends);
	
	if (getMissionRecord)
	{
		form.AddField("grid_id", currentLevel);
	}
	
	form.AddField("ver", ver);
	// Throws if no Facebook login exists, since CurrentAccessToken is then null.
	form.AddField("Id", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
	form.AddField("token", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
	
	WWW www = new WWW(url, form);
	yield return www;
	
	string response;
	
	if (!string.IsNullOrEmpty (www.error)) {
		Debug.Log ("request error in ver : "+www.error);
		response = "null";
	} 
	else
	{
		response = www.text;
	}
	
	// Stored in a field, so a later request replaces this callback.
	responseCallback = callback;
	
	if (responseCallback != null) 
	{
		responseCallback (response);
	}
	
	yield return true;
}

public delegate void OnResponse(string response);
}
