/*
 * Runs a paged slider popup. On the first Update after initSliderPopup is cleared, it resets every
 * page's init flag and, if showPopup is set, schedules ShowPopup half a second later. ShowPopup
 * puts the scroll view on the first page and bounces the popup in. The shared next and prev
 * buttons then carry slide numbers that OnSliderButtonClick reads to scroll, to close the popup at
 * zero or below, or at six to run the Hatch close animation, whose finish callback starts mission
 * 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class SliderPopup : MonoBehaviour 
{
    public enum SliderPageType
    {
        RECORDS,        //0
        HEROES,         //1
        BUS,            //2
        WALL,            //3
        TOP_GUN,         //4
    };

    private LevelManager LM;
    public UIScrollView scrollView;
    public SliderButton nextButton;
    public SliderButton prevButton;
    public List<SliderPage> pages;
    public bool showPopup;
    public bool initSliderPopup;
    public bool show
    {
        // Only hiding resets state: the scale goes to zero and the container's current popup
        // becomes NONE. Showing just reactivates the object.
        set
        {
            if (value == true)
            {
                base.gameObject.SetActive(true);
            }
            else
            {
                base.gameObject.SetActive(false);
                base.transform.localScale = new Vector3(0, 0, 0);
                LM.popupContainer.current = PopupsContainer.PopupType.NONE;
            }
        }
    }

    private void Awake()
    {
        LM = LevelManager.Instance;
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // This block runs once per initialisation; clearing initSliderPopup makes the next frame
        // run it again.
        if (initSliderPopup == true)
        {
            return;
        }

        foreach (var page in pages)
        {
            page.initSliderPage = false;
        }
       
        if (showPopup)
        {
            Invoke("ShowPopup", 0.5f);
        }
        initSliderPopup = true;
    }

    //Called when closed popup
    public void OnButtonCloseClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.popupClose);
        show = false;
    }

    //Called when popup next or prev button clicked
    public void OnSliderButtonClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.sliderSwipe);
        SliderButton btn = UIButton.current.GetComponent<SliderButton>();

        // The prev button holds 0 on the first page, so going back from there closes the popup.
        if (btn.slideNumber <= 0)
        {
            show = false;
            return;
        }
        else
            if (btn.slideNumber == 6)
            {
                // Six is the next button's number on the last page. Instead of scrolling, the
                // popup is shrunk away, the loading popup is shown and the hatch close animation
                // plays, with OnHatchFallDown and OnHatchClosed as its callbacks.
                base.transform.localScale = new Vector3(0, 0, 0);
                LM.popupContainer.loadingPopup.show = true;
                StartCoroutine(LM.PlaySingleShotDelayed(LM.mapLevelData.hatchConcreteSlide, 0.1f));
                Hatch hatch = FindObjectOfType<Hatch>();

                hatch.HatchFallDown = OnHatchFallDown;
                hatch.Finish = OnHatchClosed;
                hatch.GetComponent<Animator>().SetBool("close", true);
                return;
            }
        // The target comes from the clicked button's number before both numbers shift. On the
        // first page next holds 2, so clicking it scrolls to pages[1] and leaves next at 3 and
        // prev at 1; clicking prev then (1) scrolls back to pages[0].
        Vector3 position = -pages[btn.slideNumber - 1].transform.localPosition;
        if (btn.direction == SliderButton.Direction.NEXT)
        {
            nextButton.slideNumber++;
            prevButton.slideNumber++;
        }
        else
        {
            if (btn.direction == SliderButton.Direction.PREV)
            {
                nextButton.slideNumber--;
                prevButton.slideNumber--;
            }
        }

        // After four next clicks next holds 6 while pages[4] shows, so its label switches to the
        // entry text that leads to the hatch branch.
        if (nextButton.slideNumber > 5)
        {
            nextButton.label.text = Localization.Get("CLICK_TO_ENTRY");
        }
        else
        {
            nextButton.label.text = Localization.Get("CLICK_TO_NEXT");
        }
        // Strength 8 gives a visible slide, unlike the 1000 used in ShowPopup.
        SpringPanel.Begin(scrollView.gameObject, position, 8f); 
    }

    private void OnHatchFallDown()
    {
        AudioManager.Instance.PlaySingleShot(LM.mapLevelData.hatchClose);
    }

    private void OnHatchClosed()
    {
        StartCoroutine(LM.StartMission(0));
    }

    private void ShowPopup()
    {
        nextButton.label.text = Localization.Get("CLICK_TO_NEXT"); 
        // Next and prev stay two apart, and the page shown is at index next minus 2.
        nextButton.slideNumber = 2;
        prevButton.slideNumber = 0;
        Vector3 position = -pages[0].transform.localPosition;
        // The high strength moves the panel to the first page almost at once while the popup is
        // still growing.
        SpringPanel.Begin(scrollView.gameObject, position, 1000);
        base.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
        LM.popupContainer.current = PopupsContainer.PopupType.SLIDER_POPUP;
        // Clearing showPopup keeps a later re-initialisation from showing the popup again unless
        // it is set anew.
        showPopup = false;
        LM.popupContainer.loadingPopup.show = false;
        LM.PlaySingleShot(LM.mapLevelData.sliderSwipe);
    }

}
