/*
 * Shows a loading popup with a localized message and a loader sprite whose fill sweeps back and
 * forth while it is visible. While it is shown, the buttons of a GameEndPopup found in the scene
 * are frozen.
 */
using UnityEngine;

public class LoadingPopup : MonoBehaviour
{
	#region params
	LevelManager LM;
	[HideInInspector]
	public string infoText;

	public UISprite loader;
	public UILabel infoLabel;
	bool startWorking;
	GameEndPopup gep;
    FacebookHandlerGame fhg;

    /// <summary>
    /// Write-only. Hiding clears infoText, so a later show falls back to "Sending_Score" unless
    /// infoText is set again before it.
    /// </summary>
    public bool show
	{
		set
		{
			if (value)
			{
				gameObject.SetActive(true);
				transform.localScale = new Vector3(1f, 1f, 1f);
				startWorking = true;
				loader.fillAmount = 1f;
				loader.invert = false;
				if (infoText == null)
				{
					infoText = "Sending_Score";
				}
				infoLabel.text = Localization.Get(infoText);
				if (gep != null)
				{
					gep.freezeButtons = true;
				}

			}
			else
			{
				startWorking = false;
				gameObject.SetActive(false);
				infoText = null;
				if (gep != null)
				{
					gep.freezeButtons = false;
				}
			}
		}
	}
	#endregion

	#region system methods
    void Awake()
    {
        LM = LevelManager.Instance;
        // Can be null when no GameEndPopup exists; the show setter checks for this.
        gep = FindObjectOfType(typeof(GameEndPopup)) as GameEndPopup;
    }

    void Update()
    {
        if (startWorking)
        {
            if (loader.invert)
            {
                // Fill changes by 2 per second, so one sweep between full and empty takes about
                // half a second before the direction flips.
                loader.fillAmount += Time.deltaTime * 2f;
            }
            else
            {
                loader.fillAmount -= Time.deltaTime * 2f;
            }

            if (loader.fillAmount >= 1f || loader.fillAmount <= 0f)
            {
                loader.invert = !loader.invert;
            }
        }
    }
    #endregion

    #region logic methods
    #endregion

    #region custom methods
    #endregion
}
