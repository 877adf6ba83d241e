/// <summary>
/// Holds Inspector-assigned references to HUD labels, sprites, animators, spawn points, power
/// gauges and effect objects. Awake resets the hatch scale. Start swaps the orb and spark prefab
/// references for live clones and sets their render queues so they draw in a fixed order.
/// </summary>
public class UIElements : UnityEngine.MonoBehaviour
{
	public UILabel _descriptLabel;

	public UILabel _stageLabel;

	public UILabel _tabletLabel;

	public UILabel _PlayerName;

	public UILabel _MonsterName;

	public NumberLabel _heroHpLabel;

	public NumberLabel _heroRankLabel;

	public NumberLabel _monsterHpLabel;

	public NumberLabel _monsterRankLabel;

	public NumberLabel _cashLabel;

	public NumberLabel _goldLabel;

	public NumberLabel _scoreLabel;

	public UnityEngine.GameObject _panel;

	public UnityEngine.GameObject _panelCharacters;

	public UnityEngine.GameObject _board;

	public UnityEngine.GameObject _shade;

	public UISprite _UI_PlayerHP;

	public UISprite _UI_PlayerAvatar;

	public UISprite _UI_PlayerAvatarBack;

	public UISprite _UI_MonsterHP;

	public UISprite _UI_MonsterAvatar;

	public UISprite _UI_MonsterAvatarBack;

	public UISprite _monsterBlock;

	public UISprite _monsterPower;

	public UnityEngine.Animator _top_field;

	public UnityEngine.Animator _hatch;

	public UnityEngine.Transform _heroSpawnPoint;

	public UnityEngine.Transform _monsterSpawnPoint;

	public UnityEngine.Transform _kamikazeSpawnPoint;

	public UnityEngine.Transform BluePowerGauge;

	public UnityEngine.Transform RedPowerGauge;

	public UnityEngine.Transform GreenPowerGauge;

	public UnityEngine.Transform PurplePowerGauge;

	public UnityEngine.Transform OrangePowerGauge;

	public NumberLabel _wallNumLabel;

	public UnityEngine.Transform _SetWall;

	public UnityEngine.GameObject orbCenter;

	public UnityEngine.GameObject sparkCenter;

	public UnityEngine.GameObject damageMultiply;

	private void Awake()
	{
		_hatch.transform.localScale = UnityEngine.Vector3.one;
	}

	private void Start()
	{
		// After this line the field refers to the scene clone, not the prefab, so Start must not
		// run twice on the same prefab reference.
		orbCenter = UnityEngine.Object.Instantiate(orbCenter);
		// The clone starts at local x 5000 rather than at the origin.
		orbCenter.transform.localPosition = new UnityEngine.Vector3(5000f, 0f);
		// Reading material gives this renderer its own material copy, so the queue change leaves
		// the shared asset untouched.
		orbCenter.GetComponent<UnityEngine.Renderer>().material.renderQueue = 4000;
		// One below the orb (3999 vs 4000), so the trail draws first and the orb draws over it.
		orbCenter.GetComponentInChildren<UnityEngine.TrailRenderer>().GetComponent<UnityEngine.Renderer>().material.renderQueue = 3999;
		sparkCenter = UnityEngine.Object.Instantiate(sparkCenter);
		sparkCenter.transform.localPosition = new UnityEngine.Vector3(5000f, 0f);
		// 4001 draws the spark after both the orb and its trail.
		sparkCenter.GetComponent<UnityEngine.Renderer>().material.renderQueue = 4001;
	}

	private void Update()
	{
	}
}
