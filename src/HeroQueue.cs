/*
 * Shows one slot of a hero queue as three sprites whose visibility and hero tint follow the value
 * written to the state property. Awake hides the slot by setting NONE.
 */
using UnityEngine;

public class HeroQueue : MonoBehaviour {
	
	#region Fields
	public int order;
	public UISprite back;
	public UISprite hero;
	public UISprite cross;
	private State _state;
	#endregion
	
	#region Getters & Setters	
	public State state {
		get { return _state; }
		set {
			_state = value;
			switch (value) {
			case State.NONE:
				back.enabled = false;
				hero.enabled = false;
				cross.enabled = false;
				break;
			case State.NORMAL:
				back.enabled = true;
				hero.enabled = true;
				cross.enabled = false;
				hero.color = new Color(1f,1f,1f,1f);
				break;
			case State.DEAD:
				back.enabled = true;
				hero.enabled = true;
				cross.enabled = true;
				// Dead heroes are drawn at half brightness and half alpha beneath the cross.
				hero.color = new Color(.5f,.5f,.5f,.5f);
				break;
			}
		}
	}
	#endregion
	
	#region Methods Unity
	void Awake () {
		state = State.NONE;
	}
	
	void Start () {
	}
	
	void Update () {
	}
	#endregion
	
	public enum State {
		NONE = 0,
		NORMAL = 1,
		DEAD = 2,
	}
	
}
