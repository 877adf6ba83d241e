/*
 * Holds a player's name, score, place, avatar, frame and separator widgets plus userID, score and
 * place values; it runs no logic.
 */
using UnityEngine;

public class PlayerRecord : MonoBehaviour
{
	public UILabel playerName;

	public UILabel playerScore;

	public UILabel playerPlace;

	public UITexture playerAvatar;

	public UISprite playerFrame;

	public UISprite separator;

	public string userID;

	public int score;

	public int place;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
