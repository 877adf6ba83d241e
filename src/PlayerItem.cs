/*
 * Keeps placeLabel showing the place number, rewriting the label text each frame only when it
 * differs.
 */
using UnityEngine;

public class PlayerItem : MonoBehaviour
{
	public int place;

	public int score;

	public UILabel placeLabel;

	public UITexture avatarTex;

	public UILabel nameLabel;

	public UILabel scoreLabel;

	private void Start()
	{
	}

	private void Update()
	{
		if (placeLabel.text != place.ToString())
		{
			placeLabel.text = place.ToString();
		}
	}
}
