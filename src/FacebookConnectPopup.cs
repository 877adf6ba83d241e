using UnityEngine;

public class FacebookConnectPopup : MonoBehaviour
{
	// Manager
	LevelManager LM;

    /// <summary>
    /// Write-only switch: true activates the object, resets scale to 0.7 and tweens it to 1 over
    /// 0.3s with a bounce; false just deactivates it, with no tween.
    /// </summary>
    public bool show
    {
        set { if (value) { this.gameObject.SetActive(true); this.transform.localScale = new Vector3(0.7f,0.7f,0.7f) ; LeanTween.scale(this.gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce); } else { this.gameObject.SetActive(false); }} //set active, set small, scale in large (show) : deactivate (hide)
    }

    

	void Awake()
	{
		// Cached once here, so the close handler needs LevelManager to exist by Awake.
		LM = LevelManager.Instance;
	}
	
	void Start ()
	{	
		
	}
	
	// Update is called once per frame
	void Update ()
	{	
			
	}
    //============= EVENT ============= 

	public void OnButtonCloseClick()
	{
		LM.PlaySingleShot(LM.mapLevelData.popupClose);
        show = false;
	}

    public void OnFacebookConnectClick()
    {
        FindObjectOfType<FacebookHandler>().FBLogin();
        // Hides immediately after starting the login, without waiting for its result.
        show = false;
    }
}
