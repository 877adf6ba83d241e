/// <summary>
/// After two seconds, calls by name a method whose name comes from a string lookup; LoadPreloader
/// switches scenes.
/// </summary>
public class RBScreen : UnityEngine.MonoBehaviour
{
	private void Start()
	{
		Invoke(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(69282), 2f);
	}

	private void Update()
	{
	}

	private void LoadPreloader()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(56956));
	}
}
