/*
 * Unity component that holds map screen UI references assigned in the Inspector and caches the
 * level manager singleton in Awake.
 */
using UnityEngine;
public class MapUIElements : MonoBehaviour
{
	private LevelManager LM;

	public Animator _hatch;

	public NumberLabel _cashLabel;

	public NumberLabel _goldLabel;

	public GoogleAnalyticsV3 googleAnalytics;

	public MapUIElements()
	{
	}

	private void Awake()
	{
		LM = LevelManager.Instance;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
