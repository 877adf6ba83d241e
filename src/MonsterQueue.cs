/*
 * Shows one monster slot in a queue, where setting the state switches three sprites: NONE hides
 * them all, NORMAL shows the back and the monster at full color, and DEAD dims the monster and
 * shows the cross. Awake starts every slot at NONE, and Start deactivates all three sprite objects
 * in survival mode.
 */
using UnityEngine;

public class MonsterQueue : MonoBehaviour
{
	public int order;
	public UISprite back;
	public UISprite monster;
	public UISprite cross;

	public enum State
	{
		NONE,
		NORMAL,
		DEAD
	}
	private State _state;
	public State state {
		get { return _state; }
		set {   
			this._state = value;
			switch (_state)
			{
				case State.NONE:
					back.enabled = false;
					monster.enabled = false;
	                cross.enabled = false;

					break;
				
				case State.NORMAL:
					back.enabled = true;
					monster.enabled = true;
					monster.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					cross.enabled = false;

					break;
					
				case State.DEAD:
					back.enabled = true;
					monster.enabled = true;
					// Half brightness and half alpha make a defeated monster look faded.
					monster.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
					cross.enabled = true;

					break;
				
			}
		}
	}

	void Awake ()
	{
		state = State.NONE;
	}

	void Start ()
	{
		MainGameSystem mainGame = FindObjectOfType<MainGameSystem>();

		if (mainGame != null)
		{
			if (mainGame.playMode == MainGameSystem.PlayMode.SURVIVAL)
			{
				back.gameObject.SetActive(false);
				monster.gameObject.SetActive(false);
				cross.gameObject.SetActive(false);
			}
		}
	}

	void Update ()
	{

	}
}
