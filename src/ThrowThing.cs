/// <summary>
/// Spins a thrown object each frame until it comes within 250 local units of the monster, then
/// stops the spin and fixes its Z angle. The angle is set only when the object's tag and the hero's
/// current throwing thing don't match certain looked-up strings.
/// </summary>
public class ThrowThing : UnityEngine.MonoBehaviour
{
	private MainGameSystem mgs;

	public bool stopRotate;

	private void Start()
	{
		mgs = UnityEngine.Object.FindObjectOfType<MainGameSystem>();
	}

	private void Update()
	{
		if (!stopRotate)
		{
			// Turns at 1500 degrees per second clockwise; a 0.02 s frame turns it 30 degrees.
			base.transform.Rotate(0f, 0f, -(UnityEngine.Time.deltaTime * 1500f));
		}
		if (mgs._monster == null || mgs._hero == null)
		{
			return;
		}
		float distance = UnityEngine.Vector3.Distance(base.transform.localPosition, mgs._monster.transform.localPosition);
		if (!(distance <= 250f))
		{
			return;
		}
		if (base.gameObject.tag == tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(63470))
		{
			return;
		}
		if (mgs._hero.currentThrowingThing == tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(58686))
		{
			return;
		}
		stopRotate = true;
		// 270 by default, or 250 for one throwing thing; the angle is reapplied every frame while
		// in range.
		int angle = 270;
		if (mgs._hero.currentThrowingThing == tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(58706))
		{
			angle = 250;
		}
		base.transform.localEulerAngles = new UnityEngine.Vector3(0f, 0f, angle);
	}
}
