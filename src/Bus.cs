/*
 * Drives a Spine skeleton for the bus, relays its animation callbacks and plays one-shot sounds.
 * The SkeletonAnimation is fetched by initialize, which idlePlay, powerUsePlay, walkPlay and the
 * flip, skin and speed setters call first, so they work even before Start runs. Spine's start, end
 * and event callbacks are forwarded as strings through the Started, Finish and EventDone
 * delegates, so listeners have to be assigned before any animation plays. Each one-shot clip's
 * start time is stored so isPlaying can tell whether that clip may still be sounding.
 */
using Spine.Unity;
using Spine;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Bus : MonoBehaviour {
    // Attack names
    public const string MINIGUN = "minigun";
    public const string MEDKIT = "medkit";
    public const string FLAMETHROWER = "flamethrower";
    public const string ICETHROWER = "icethrower";
    public const string LAUNCHER = "launcher";
    // Monster moves delegate
    public delegate void OnFinished(string type);
    public delegate void OnStarted(string type);
    public delegate void OnEvent(string type, string state);
    private LevelManager LM;
    private SkeletonAnimation _animation;
    public string _currenAttack;
    public ParticleSystem fireBreath, iceBreath;
    public AudioClip minigunAudio, flamethrowerAudio, icethrowerAudio, missileLaunchAudio, missileExplode, medkitThrowAudio, medkitUseAudio, engineIdle;
    /// <summary>
    /// Maps each clip played through PlaySingleShot or PlaySingleShotDelayed to the Time.time of
    /// its latest start, which isPlaying reads.
    /// </summary>
    Dictionary<AudioClip, float> audioClips = new Dictionary<AudioClip, float>();
    public AudioSource audio;

    public float _minigunAttackPoint,
                    _flamethrowerAttackPoint,
                    _icethrowerAttackPoint,
                    _launcherAttackPoint,
                    _medkitHealPoint;

    // Misc-Optional option for animation control
    public int freezeMoves;
    public bool invulnarablityAllow;
    public string lastPowerStrike;

    // Delegates
    public OnFinished Finish;
    public OnStarted Started;
    public OnEvent EventDone;

    /// <summary>
    /// True after Spine reports an animation end, false again after a start, an event or any play
    /// call.
    /// </summary>
    private bool _overridePlaying = false;
    public int totalMissiles;
    public int missilesFired;
    public bool isBusy, startInit;

    // Use this for initialization
    void Start() {
        LM = LevelManager.Instance;
        initialize();
        // Unity draws materials in ascending render queue order, so a queue of 4000 makes both
        // breath effects draw after lower-queue objects.
        fireBreath.GetComponent<Renderer>().material.renderQueue = 4000;
        iceBreath.GetComponent<Renderer>().material.renderQueue = 4000;
    }

    // Initiailze Spine Skeleton
    void initialize() {
        
        // The null check makes the callback subscriptions happen once, so repeated calls never
        // register the handlers twice; volume falls back to 1 when no preference is saved.
        if (_animation == null) {
            audio.volume = PlayerPrefs.GetFloat(Constants.SOUND_VOLUME, 1f);
            _animation = gameObject.GetComponent<SkeletonAnimation>();
            _animation.state.Event += Event;
            _animation.state.End += End;
            _animation.state.Start += Begin;
        }
    }

    void Update() {
 
    }

	// Monster animation start detector function
	public void Begin(Spine.AnimationState state, int trackIndex)
	{
		_overridePlaying = false;
		// The current track entry's text is what listeners receive to tell which animation
		// started.
		Started(state.GetCurrent(trackIndex).ToString());
	}

	// Monster animation end detector function
	public void End(Spine.AnimationState state, int trackIndex)
	{
		_overridePlaying = true;
		Finish(state.GetCurrent(trackIndex).ToString());
	}

	// Monster animation event detector poll
	public void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		_overridePlaying = false;
		// Listeners get the event's text first and the running animation's text second.
		EventDone(e.ToString(), state.GetCurrent(trackIndex).ToString());
	}

	// Plays the idle animation
	public void idlePlay()
	{
        initialize();
        if (_animation != null)
        {
            _animation.state.SetAnimation(0, Constants.IDLE, true);
		    _overridePlaying = false;
        }
	}

	// Plays the current attack animation, then returns to idle
	public void powerUsePlay()
	{
        if (_animation == null)
        {
            initialize();
        }

        // The attack plays once on track 0 and looping idle is queued behind it on the same track,
        // so the bus returns to idle without another call; the attack name comes from
        // _currenAttack.
        _animation.state.SetAnimation(0, _currenAttack, false);
        _animation.state.AddAnimation(0, Constants.IDLE, true, 0f);
        _overridePlaying = false;
	}


	public void walkPlay()
	{
        if(_animation == null)
        {
            initialize();
        }

        _animation.state.SetAnimation(0, Constants.WALK, true);
        _overridePlaying = false;
    }

    /// <summary>
    /// Handles the skeleton orientation.
    /// </summary>
    /// <param name="hor">If set to <c>true</c> horiz.</param>
    /// <param name="ver">If set to <c>true</c> ver.</param>
    public void FlipSkeleton(bool hor ,bool ver)
    {
        if(_animation == null)
        {
            initialize();
        }

        _animation.skeleton.FlipX = hor;
        _animation.skeleton.FlipY = ver;
    }

    /// <summary>
    /// Changes the skin.
    /// </summary>
    /// <param name="skin">Skin.</param>
    public void ChangeSkin(string skin)
    {
        if(_animation == null)
        {
            initialize();
        }

        _animation.skeleton.Skin = null;
        _animation.skeleton.SetSkin(skin);
    }

    /// <summary>
    /// Changes the animation speed .
    /// </summary>
    /// <param name="speed">Speed.</param>
    public void SetAnimationSpeed(float speed)
    {
        if(_animation == null)
        {
            initialize();
        }

        // Scales playback rate: 1 is normal, 0.5 half speed, 2 double.
        _animation.timeScale = speed;
    }


	///// Monster animation DamageTrigger detector
	void MonsterAttackedPlay()
	{
		// Nothing happens when the level manager holds no monster.
		if (LM.mgs._monster != null)
		{
			LM.mgs._monster.attackedPlay(false, true);
		}
	}

    public void PlaySingleShot(AudioClip clip)
    {
        audio.PlayOneShot(clip);
        // The first play of a clip adds its entry; every play then overwrites it with the current
        // time.
        if(!audioClips.ContainsKey(clip))
        {
            audioClips.Add(clip, 0);
        }
        audioClips[clip] = Time.time;
    }

    public IEnumerator PlaySingleShotDelayed(AudioClip clip, float delay = 0)
    {
        // Must be run as a coroutine; the timestamp is taken after the wait, so isPlaying measures
        // from the real start.
        yield return new WaitForSeconds(delay);
        audio.PlayOneShot(clip);
        if(!audioClips.ContainsKey(clip))
        {
            audioClips.Add(clip, 0);
        }
        audioClips[clip] = Time.time;
    }

    public bool isPlaying(AudioClip clip)
    {
        if (!audioClips.ContainsKey(clip))
        {
            return false;
        }

        // For a 2 s clip started at time 10, a check at 11.5 gives 1.5, still playing; at 12 it
        // gives 2, not playing.
        float timeElapsed = Time.time - audioClips[clip];

        if (timeElapsed >= clip.length)
        {
            return false;
        }

        return true;
    }
}
