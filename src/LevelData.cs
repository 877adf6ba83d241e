/*
 * Holds the scene's sound clips and block prefabs as inspector-assigned fields, and applies the
 * saved effects volume to its AudioSource once the level manager reports it has loaded. Awake
 * caches the LevelManager singleton, Start takes the AudioSource from the same GameObject, and
 * Update polls each frame until the loaded flag is set, then sets the volume once.
 */
using UnityEngine;


public class LevelData : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake and read every frame by Update, so LevelManager.Instance must already be set
    /// when this Awake runs.
    /// </summary>
    LevelManager LM;
    //Audio
    public AudioSource audio;
    public AudioClip hatchConcreteSlide;
    public AudioClip hatchFallDown;
    public AudioClip buttonClick;
    public AudioClip sliderSwipe;
    public AudioClip popupClose;
    public AudioClip levelUp;
    public AudioClip counter;
    public AudioClip countdownAlert;
    public AudioClip coundownAlarm;
    public AudioClip coundownZero;
    public AudioClip countdownTick;
    public AudioClip missionFailed;
    public AudioClip missionWon;
    public AudioClip blockFall;
    public AudioClip swipeBlock;
    public AudioClip electricity;
    public AudioClip chainStart;
    public AudioClip chainBreak;
    public AudioClip slimeStart;
    public AudioClip slimeBreak;
    public AudioClip fixedStart;
    public AudioClip specBlockActivate;
    public AudioClip powerupReady;
    public AudioClip powerupActivate;
    public AudioClip[] comboSounds;
    public AudioClip hearbeat;
    public AudioClip missileLaunch;
    public AudioClip missileExplode;
    public AudioClip minigun;
    public AudioClip medkitThrow;
    public AudioClip medkitUse;
    public AudioClip flamethrower;
    public AudioClip icethrower;
    public AudioClip busArrive;
    public AudioClip setupWall;
    public AudioClip destroyWall;
    public AudioClip meatSlap;
    public AudioClip steamAudio;

    /// <summary>
    /// Set after the volume is applied so later frames skip it; nothing resets it.
    /// </summary>
    private bool initLevelData;
    
    //Block prefabs
    public GameObject[] blockPrefabs;
    public GameObject chainPrefab;
    public GameObject slimePrefab;
    public GameObject fixedBlockPrefab;
    public GameObject match4_Hor_BlockPrefab;
    public GameObject match4_Ver_BlockPrefab;
    public GameObject match5_BlockPrefab;
    public GameObject match5_Cross_BlockPrefab;
    public Shader specialShader;

    // Use this for initialization
    void Awake()
    {
        LM = LevelManager.Instance;
    }
    private void Start()
    {
        // Replaces any AudioSource assigned in the inspector with the one on this GameObject.
        audio = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        // Until the manager reports loaded, Update does nothing.
        if (LM.LMLoaded)
        {
            if (!initLevelData)
            {
                // Reads the saved sound effects volume, using full volume (1) when none is saved.
                audio.volume = PlayerPrefs.GetFloat("sfx_value", 1f);
                initLevelData = true;
            }
        }
    }
}
