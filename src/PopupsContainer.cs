/*
 * Holds Inspector references to every popup component and an internet checker in one place, plus a
 * record of which popup type is current. The class has no logic of its own: Start and Update are
 * empty, so it only serves as a shared lookup point.
 */
using UnityEngine;

public class PopupsContainer : MonoBehaviour
{	
	#region Container implementation

	public enum PopupType
	{
		NONE = 0,
		BUS_POPUP = 1,
		WALL_POPUP = 2,
		HERO_POPUP = 3,
		SLIDER_POPUP = 4,
		GAME_END_POPUP = 5,
		PAUSE_POPUP = 6,
		TUTORIAL_POPUP = 7,
		RECORDS_POPUP = 8,
		ACHIEVEMENTS_POPUP = 9
	}

	public InternetChecker internetChecker;
	public BusPopup busPopup;
	public WallPopup wallPopup;
	public MessagePopup messagePopup;
	public HeroPopup heroPopup;
	public LoadingPopup loadingPopup;
	public SliderPopup sliderPopup;
	public DialogPopup dialogPopup;
	public StorePopup storePopup;
	public GameEndPopup gameEndPopup;
	public PausePopup pausePopup;
	public ConfirmPopup confirmPopup;
	public TutorialPopup tutorialPopup;
	public FacebookConnectPopup fbConnectPopup;
	public RecordsPopup recordsPopup;
	public AchievementsPopup achievementsPopup;

	/// <summary>
	/// Nothing in this class assigns this field, so it starts at NONE, the zero member of
	/// PopupType, unless set in the Inspector.
	/// </summary>
	public PopupType current;

	#endregion
	
	void Start()
	{
	}
	
	void Update()
	{
	}
}
