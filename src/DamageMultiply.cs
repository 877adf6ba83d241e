/*
 * Shows a damage value in a UI label through a localized format string, and loops the level data's
 * hearbeat clip on the shared audio source while enabled, stopping that source when disabled.
 */
using UnityEngine;

public class DamageMultiply : MonoBehaviour
{

    
    public UILabel label; 

    private float _damage;

    
    /// <summary>
    /// Setting the value stores it and reformats the label at once, so label must be assigned
    /// before the first set.
    /// </summary>
    public float damage  
    {
        set
        {
            _damage = value;
            SetText();
        }
        get
        {
            return _damage;
        }
    }

    private void OnEnable() 
    {
        
        // The clip starts now and is restarted 0.2 seconds later; Invoke finds SetSoundHearbeat by
        // name, so renaming it breaks the delayed call.
        Invoke("SetSoundHearbeat", 0.2f); 
        LevelManager.Instance.levelData.audio.loop = true;
        LevelManager.Instance.levelData.audio.clip = LevelManager.Instance.levelData.hearbeat; 
        LevelManager.Instance.levelData.audio.Play(); 
        
    }

    
    void SetSoundHearbeat()
    {
        LevelManager.Instance.levelData.audio.clip = LevelManager.Instance.levelData.hearbeat; 
        LevelManager.Instance.levelData.audio.loop = true;
        LevelManager.Instance.levelData.audio.Play(); 
    }


    private void OnDisable() 
    {
        LevelManager.Instance.levelData.audio.Stop();
    }
	
	private void Start()
    {
    }
	
	private void Update () 
    {
    }

	private void SetText()
	{
		label.text = string.Format(Localization.Get("Intel_Damage"), _damage); 
	}

}
