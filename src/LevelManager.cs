/*
 * Keeps one persistent LevelManager component that loads game-wide state at startup and refreshes
 * scene references each time a scene loads. OnEnable sets the encryption keys and the scene
 * lookups. Start then reads cash and gold from encrypted prefs, picks a language and parses the
 * power-strike, dialog and weapon collections before setting LMLoaded. OnLevelWasLoaded finds the
 * new scene's UI and data objects again and, on the world map, reloads the currency labels and
 * sends achievements. Short sounds go through PlaySingleShot, which stamps each clip's play time
 * so isPlaying can answer from that stamp and the clip length.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public partial class LevelManager : MonoBehaviour {
    private int ver = 57;
    public static OnResponse responseCallback;
    private GameManager GM = null;
    private AudioManager AM = null;
    public UIElements uiElms = null;
    public MapUIElements mapUiElms = null;
    public LevelData levelData = null;
    public MapLevelData mapLevelData = null;
    public PopupsContainer popupContainer = null;
    public MainGameSystem mgs = null;
    public PowerStrikeCollection psCollection;
    public DialogCollection dCollection;
    public WeaponCollection wCollection;
    /// <summary>
    /// Starts true and is cleared by UnbusyMap only after the tutorial check passes.
    /// </summary>
    public bool isMapBusy = true;
    public bool fbInit = false;
    public bool hasInternet = false;

    private ADCAdManager adcManager;

    public bool LMLoaded = false;
    public int  currentLevel = 0;
    public MainGameSystem.PlayMode missionPlayMode = MainGameSystem.PlayMode.NA;
    public string levelHint = "";
    public bool isAdPlaying;
    public bool processingPayment;

    public string developerPayload; //for in-app purchase

    /// <summary>
    /// Cached copies of the encrypted cash and gold prefs, read in Start and again each time the
    /// world map loads, and pushed to the map labels.
    /// </summary>
    public int _cashNum;
    public int _goldNum;

    public string language;
    public int hpRestoreMins = 5;
    
    public static List<object> friends;
    public static Dictionary<string,string> profile;
    
    public Dictionary<string, FbUser> fbUsersData = new Dictionary<string, FbUser>();

    public string[] hintsArray = new string[20];

    /// <summary>
    /// Each weapon string is produced once per instance by EncodeUtils.encsec from its literal;
    /// most of these fields share one literal.
    /// </summary>
    private string rifle = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string mossberg = EncodeUtils.encsec("qj37QT11vG3w4QQFRGivRlCad8B4qdbI");
    private string shotgun = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string m16 = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string ak74 = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string bow = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string adv_bow = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string crossbow = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string adv_crossbow = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string autocross = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string knife_melee = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string chainsaw = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string katana = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string knife_range = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string shuriken = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    private string axe = EncodeUtils.encsec("EHS9eq6h2TFYSAE6n//mfEd+");
    
    #region singleton
    /// <summary>
    /// Creates the component lazily through GameManager.AddMainComponent on first access; _instance
    /// is assigned only here, so an instance never reached through this getter is not registered.
    /// </summary>
    public static LevelManager Instance {
        get {
            if (_instance == null) {
                _instance = GameManager.AddMainComponent<LevelManager>();
            }
            
            return _instance;
        }
    }
    private static LevelManager _instance;
    #endregion
    
    /// <summary>
    /// Maps each clip to the Time.time of its latest PlaySingleShot call; isPlaying reads it.
    /// </summary>
    private Dictionary<AudioClip, float> audioClips = new Dictionary<AudioClip, float>();

    /// <summary>
    /// Update copies this into Time.timeScale every frame, so 1 is normal speed and 0 pauses scaled
    /// time.
    /// </summary>
    public float speed = 1;
    
    private void OnEnable(){
        // The key array is filled before InitPrefs runs and before Start reads cash and gold, so
        // every encrypted read in this class sees the same five keys.
        EncryptedPlayerPrefs.keys = new string[5];
        EncryptedPlayerPrefs.keys[0] = "KEY_PLACEHOLDER_1";
        EncryptedPlayerPrefs.keys[1] = "KEY_PLACEHOLDER_2";
        EncryptedPlayerPrefs.keys[2] = "KEY_PLACEHOLDER_3";
        EncryptedPlayerPrefs.keys[3] = "KEY_PLACEHOLDER_4";
        EncryptedPlayerPrefs.keys[4] = "KEY_PLACEHOLDER_5";
        // InitPrefs waits for the end of the frame, so the lookups below run before it touches any
        // prefs.
        StartCoroutine(InitPrefs());
        adcManager = ADCAdManager.Instance;
        // These lookups return null when the current scene lacks the object; PlaySingleShot checks
        // the two data objects for null.
        uiElms = FindObjectOfType<UIElements>();
        mapUiElms = FindObjectOfType<MapUIElements>();
        levelData = FindObjectOfType<LevelData>();
        mapLevelData = FindObjectOfType<MapLevelData>();
        popupContainer = FindObjectOfType<PopupsContainer>();
    }

    /// <summary>
    /// Unity runs Start after OnEnable, so the keys are set before the encrypted reads below.
    /// </summary>
    IEnumerator Start(){
        AM = AudioManager.Instance;
        InitPreferences();

        UnityEngine.Object.Instantiate(mapUiElms.googleAnalytics.gameObject);
        // Invoke calls the method on this component whose name is stored under KEY_LIFE_RESTORE,
        // two seconds from now.
        base.Invoke(GameManager.playerPrefsData[PlayerPrefsItem.KEY_LIFE_RESTORE], 2f);
        LeanTween.init();
        
        _cashNum = EncryptedPlayerPrefs.GetInt(GameManager.playerPrefsData[PlayerPrefsItem.KEY_CASH], 0);
        mapUiElms._cashLabel.setNumberTo(_cashNum);
        _goldNum = EncryptedPlayerPrefs.GetInt(GameManager.playerPrefsData[PlayerPrefsItem.KEY_GOLD], 0);
        mapUiElms._goldLabel.setNumberTo(_goldNum);
        
        // English is the default for every system language not listed; Spanish maps to "sp", so
        // the dialog asset loaded below is then DialogCollectionsp.
        language = "en";
        switch(Application.systemLanguage){
            case SystemLanguage.French:    language = "fr"; break;
            case SystemLanguage.German:    language = "de"; break;
            case SystemLanguage.Italian:   language = "it"; break;
            case SystemLanguage.Portuguese:language = "pt"; break;
            case SystemLanguage.Russian:   language = "ru"; break;
            case SystemLanguage.Spanish:   language = "sp"; break;
        }
        Localization.language = language;
        TextAsset collection;
        collection = Resources.Load<TextAsset>("PowerStrikeCollection");
        // Only the dialog collection depends on the language; the power-strike and weapon
        // collections each load from a single asset.
        psCollection = PowerStrikeCollection.LoadFromText(collection.text);
        collection = Resources.Load<TextAsset>("DialogCollection"+language);
        dCollection = DialogCollection.LoadFromText(collection.text);
        collection = Resources.Load<TextAsset>("WeaponCollection");
        wCollection = WeaponCollection.LoadFromText(collection.text);
        
        // Set after all three collections are parsed, so code that polls LMLoaded can use them.
        LMLoaded = true;

        yield return true;
    }
    
    void OnLevelWasLoaded(int level){
        // Objects from the previous scene are gone, so every reference is found again; mgs is
        // looked up only here, so it stays null until a scene load.
        mgs = FindObjectOfType<MainGameSystem>();
        uiElms = FindObjectOfType<UIElements>();
        mapUiElms = FindObjectOfType<MapUIElements>();
        levelData = FindObjectOfType<LevelData>();
        mapLevelData = FindObjectOfType<MapLevelData>();
        popupContainer = FindObjectOfType<PopupsContainer>();
        if(SceneManager.GetActiveScene().name == GameManager.sceneData[SceneItem.WORLD_MAP]){
            //get rid of mem leaks ;( - images never get removed, so do it manually
            UnityEngine.Resources.UnloadUnusedAssets();
            
            // The cheat dialog opens only when the dialog flag is still 0 and the stored cheat
            // value is exactly 260.
            if(EncryptedPlayerPrefs.GetInt(GameManager.playerPrefsData[PlayerPrefsItem.KEY_CHEAT_DIALOG], 0) == 0){ 
                if(EncryptedPlayerPrefs.GetInt(GameManager.playerPrefsData[PlayerPrefsItem.KEY_CHEAT_EXISTS], 0) == 260){
                    popupContainer.dialogPopup.dialogId = 777;
                    popupContainer.dialogPopup.show = true;
                }
            }
            // Currency is re-read from prefs instead of taken from the cached fields, so values
            // saved during a mission show on the map labels.
            _cashNum = EncryptedPlayerPrefs.GetInt(GameManager.playerPrefsData[PlayerPrefsItem.KEY_CASH], 0);
            mapUiElms._cashLabel.setNumberTo(_cashNum);
            _goldNum = EncryptedPlayerPrefs.GetInt(GameManager.playerPrefsData[PlayerPrefsItem.KEY_GOLD], 0);
            mapUiElms._goldLabel.setNumberTo(_goldNum);
            
            SendGoogleAchievements();
        }
    }
    
    void Update(){
        // Any timeScale set elsewhere is overwritten here within a frame.
        Time.timeScale = speed;
        // Escape quits the app only on the world map; in other scenes this script ignores it.
        if(Input.GetKeyDown(KeyCode.Escape)){
            if(SceneManager.GetActiveScene().name == GameManager.sceneData[SceneItem.WORLD_MAP]){
                Application.Quit();
            }
        }
    }
    
    /// <summary>
    /// Must run through StartCoroutine; the scene load happens only after the delay has passed.
    /// </summary>
    public IEnumerator StartMission(float delay = 0){
        
        yield return new WaitForSeconds(delay);
        switch(missionPlayMode){
            // Every play mode loads the same game scene; NA waits the delay and then loads nothing.
            case MainGameSystem.PlayMode.STORY: Application.LoadLevel(GameManager.sceneData[SceneItem.GAME]); break;
            case MainGameSystem.PlayMode.SURVIVAL: Application.LoadLevel(GameManager.sceneData[SceneItem.GAME]); break;
            case MainGameSystem.PlayMode.NORMAL: Application.LoadLevel(GameManager.sceneData[SceneItem.GAME]); break;
            case MainGameSystem.PlayMode.TIME_LIMIT: Application.LoadLevel(GameManager.sceneData[SceneItem.GAME]); break;
            case MainGameSystem.PlayMode.MOVE_LIMIT: Application.LoadLevel(GameManager.sceneData[SceneItem.GAME]); break;
            }
    }
    
    /// <summary>
    /// Plays on both the mission and the map data sources when both exist, and stamps the time even
    /// when neither does.
    /// </summary>
    public void PlaySingleShot(AudioClip clip){
        if(levelData != null){
            levelData.audio.PlayOneShot(clip);
        }
        if(mapLevelData != null){
            mapLevelData.audio.PlayOneShot(clip);
        }
        // Records the clip on its first play.
        if(!audioClips.ContainsKey(clip)){
            audioClips.Add(clip, 0);
        }
        // Overwritten on every play, so isPlaying measures from the latest start.
        audioClips[clip] = Time.time;
    }
    public IEnumerator PlaySingleShotDelayed(AudioClip clip, float delay = 0){
        yield return new WaitForSeconds(delay);
        PlaySingleShot(clip);
    }
    /// <summary>
    /// Example: a 2-second clip played at Time.time 10 reports true at 11.5 and false from 12 on; a
    /// clip never passed to PlaySingleShot reports false.
    /// </summary>
    public bool isPlaying(AudioClip clip){
        if(!audioClips.ContainsKey(clip)) 
            return false;
        if(Time.time - audioClips[clip] >= clip.length){
            return false;
        }
        return true;
    }
    private void OnDisable(){
    }

    #region helper methods
    /// <summary>
    /// Builds a throwaway object at the origin holding one AudioSource, plays the clip once and
    /// destroys the object after the clip's length in seconds.
    /// </summary>
    private void CreatePlayAudioObject(AudioClip aClip, float vol, string objName){
        GameObject audioListenerObject = new GameObject(objName);
        audioListenerObject.transform.position = Vector3.zero;
        audioListenerObject.AddComponent<AudioSource>();
        AudioSource aSource = audioListenerObject.GetComponent<AudioSource>();
        aSource.clip = aClip;
        aSource.playOnAwake = false;
        aSource.loop = false;
        aSource.rolloffMode = AudioRolloffMode.Linear;
        aSource.volume = vol;
        aSource.Play();
        Destroy(audioListenerObject, aClip.length);
    }

    /// <summary>
    /// Path.GetRandomFileName returns an eight-character name, a dot and a three-character
    /// extension; the dot stays in the returned string.
    /// </summary>
    public string GenerateRandomString(){
        string str;
        str = System.IO.Path.GetRandomFileName();
        str = str.Replace("-", string.Empty);
        return str;
    }
    #endregion

    private IEnumerator InitPrefs(){

        // Runs at the end of the frame in which OnEnable started this coroutine.
        yield return new WaitForEndOfFrame();
        // Each settings item is stored under its lowercase enum name; a saved value is kept, and
        // a missing one is written as 0.
        foreach(SettingsItem.ItemType type in (SettingsItem.ItemType[])Enum.GetValues(typeof(SettingsItem.ItemType))){
                // Example: a saved value of 3 is read back and written as 3, and an absent key is
                // written as 0, so every item key exists afterwards.
                EncryptedPlayerPrefs.SetInt(type.ToString().ToLower(), EncryptedPlayerPrefs.GetInt(type.ToString().ToLower(), 0));
        }
        // Music and sound are turned on, under the same lowercase names.
        EncryptedPlayerPrefs.SetInt(SettingsItem.ItemType.MUSIC_ENABLED.ToString().ToLower(), 1);
        EncryptedPlayerPrefs.SetInt(SettingsItem.ItemType.SOUND_ENABLED.ToString().ToLower(), 1);
    }
    
    private void UnbusyMap(){
        // A new player first reads the tutorial; closing it writes tutorial_Done and comes back here.
        if(EncryptedPlayerPrefs.GetInt("tutorial" + "_Done", 0) == 0){
            popupContainer.tutorialPopup.show = true;
            return;
        }
        // The promo popup shows once, because the flag is set to 1 right after, so later calls
        // skip it.
        if(EncryptedPlayerPrefs.GetInt(GameManager.playerPrefsData[PlayerPrefsItem.KEY_MAP_PROMO_ACTIVE], 0) == 0){
            popupContainer.fbConnectPopup.show = true;
            EncryptedPlayerPrefs.SetInt(GameManager.playerPrefsData[PlayerPrefsItem.KEY_MAP_PROMO_ACTIVE], 1);
        }
        // The achievement check runs only while the Facebook setting is 0.
        if(EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 0){
            InitialCheckAchievements(false);
        }
        // Reached only once the tutorial flag is nonzero.
        isMapBusy = false;
    }
}
