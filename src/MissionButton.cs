/*
 * Unity component holding a mission button's ID, play mode, and Inspector-assigned sprites and
 * labels for its display.
 */
using UnityEngine;
public class MissionButton : MonoBehaviour
{
	public int iD;

	public MainGameSystem.PlayMode playMode;

	public UISprite buttonSprite;

	public UISprite pointer;

	public UILabel NumberLabel;

	public UILabel waveRecord;

	private bool isInit;

	private void Awake()
	{
	}

	private void Update()
	{
	}
}
