/*
 * Runs a paged wall-upgrade popup: a scroll view with one wall per page, a row of page buttons,
 * and next/prev arrows. Update waits until the level manager reports it has loaded, then reads the
 * saved wall rank, starts each WallUpgrade's init and positions the view once. Each time the popup
 * opens, it jumps to the rank page, or to openWallNumber when that is above zero. The arrow and
 * page handlers scroll to the chosen wall, move the highlight, and keep the arrows' targets one
 * page either side, disabling an arrow whose target falls outside pages 1 to 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class WallPopup : MonoBehaviour
{
    public LevelManager LM;

    public UIScrollView scrollView;
    public List<WallUpgrade> walls;
    public List<DirectionButton> wallButtons;

    /// <summary>
    /// Makes the one-time init in Update run only on the first frame after LMLoaded is true.
    /// </summary>
    public bool initWallUpgrade;

    /// <summary>
    /// Saved wall rank; 0 means none and shows page 1, while ranks 1 to 5 select walls[rank - 1].
    /// </summary>
    public int rank;

    /// <summary>
    /// When above zero, SetupWallButtons jumps to this page after the rank page, so it wins; hiding
    /// the popup resets it to 0.
    /// </summary>
    public int openWallNumber;

    /// <summary>
    /// Each arrow's pageNumber holds the page it leads to, not the page currently shown.
    /// </summary>
    public DirectionButton nextButton;
    public DirectionButton prevButton;

    public bool show
    {
        set
        {
            if (value)
            {
                gameObject.SetActive(true);
                // Starts at 0.7 scale so the tween can bounce it up to full size over 0.3 seconds.
                transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

                LeanTween.scale(this.gameObject, new Vector3(1, 1, 1), 0.3f).setEase(LeanTweenType.easeOutBounce);
                LM.popupContainer.current = PopupsContainer.PopupType.WALL_POPUP;

                // find powerups
                foreach (PowerupButton powerButton in FindObjectsOfType<PowerupButton>())
                {
                    // Hides the new-item marker on every wall-type powerup button once the popup
                    // has been opened.
                    if (powerButton.powerupType == PowerupButton.PowerupType.WALL)
                    {
                        powerButton.newItem.SetActive(false);
                    }
                }
            }
            else
            {
                // Cleared so the next open falls back to the saved rank unless something sets it
                // again.
                openWallNumber = 0;
                gameObject.SetActive(false);
                LM.popupContainer.current = PopupsContainer.PopupType.NONE;
            }
        }
    }

    void Awake()
    {
        // OnWallPageClick fetches the instance again if it is still null when a click arrives.
        LM = LevelManager.Instance;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (LM.LMLoaded && !initWallUpgrade)
        {
            rank = EncryptedPlayerPrefs.GetInt(OptionsMenu.Key.CURRENTWALLRANK, 0);

            if (!initWallUpgrade)
            {
                foreach (WallUpgrade wall in walls)
                {
                    wall.startInit = true;
                }

                // Places the view on the rank page and sets the arrows before the popup is first
                // shown.
                SetupWallButtons();

                initWallUpgrade = true;
            }


        }
    }

    public void OnWallPageClick()
    {
        if (LM == null)// check if this was called before one frame
        {
            LM = LevelManager.Instance;
        }

        // Clicks are ignored while the map is busy.
        if (!LM.isMapBusy)
        {
            LM.PlaySingleShot(LM.mapLevelData.buttonClick);

            // Runs on every open, so the view, highlight and arrows reset to the rank or
            // openWallNumber page.
            SetupWallButtons();

            show = true;
        }
    }

    public void OnButtonCloseClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.popupClose);

        show = false;
    }

    public void OnArrowButtonClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.sliderSwipe);

        // get direction button
        DirectionButton clickedButton = UIButton.current.GetComponent<DirectionButton>();

        // Pages are 1-based, so page 3 uses walls[2]; negating the wall's local position moves the
        // panel so that wall is in view.
        Vector3 nextScroll = -walls[clickedButton.pageNumber - 1].transform.localPosition;

        // update selection to the next button selection
        foreach (DirectionButton wallButton in wallButtons)
        {
            if (wallButton.pageNumber == clickedButton.pageNumber)
            {
                wallButton.selected.SetActive(true);
            }
            else
            {
                wallButton.selected.SetActive(false);
            }
        }

        // Both arrows shift by one so they keep flanking the new page; on page 2, next targets 3
        // and prev targets 1, and clicking next scrolls to 3 and moves them to 4 and 2.
        if (clickedButton.direction == DirectionButton.Direction.NEXT)
        {
            nextButton.pageNumber++;
            prevButton.pageNumber++;
        }
        else if (clickedButton.direction == DirectionButton.Direction.PREV)
        {
            nextButton.pageNumber--;
            prevButton.pageNumber--;
        }

        // Five pages are assumed: next is disabled once its target would be 6, and prev once its
        // target would be 0.
        if (nextButton.pageNumber > 5)
        {
            nextButton.disabled = true;
        }
        else
        {
            nextButton.disabled = false;
        }

        if (prevButton.pageNumber < 1)
        {
            prevButton.disabled = true;
        }
        else
        {
            prevButton.disabled = false;
        }

        // move code
        SpringPanel.Begin(scrollView.gameObject, nextScroll, 8);
    }

    public void OnWallSelectClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.sliderSwipe);

        // get direction button
        DirectionButton clickedButton = UIButton.current.GetComponent<DirectionButton>();

        // Same scroll as the arrows, but the target comes from the clicked page button.
        Vector3 nextScroll = -walls[clickedButton.pageNumber - 1].transform.localPosition;

        // update selection to the next button selection
        foreach (DirectionButton wallButton in wallButtons)
        {
            if (wallButton.pageNumber == clickedButton.pageNumber)
            {
                wallButton.selected.SetActive(true);
            }
            else
            {
                wallButton.selected.SetActive(false);
            }
        }

        // The targets are set, not shifted, because a page button can jump any distance; choosing
        // page 5 gives next 6 (disabled) and prev 4.
        nextButton.pageNumber = clickedButton.pageNumber + 1;
        prevButton.pageNumber = clickedButton.pageNumber - 1;

        if (nextButton.pageNumber > 5)
        {
            nextButton.disabled = true;
        }
        else
        {
            nextButton.disabled = false;
        }

        if (prevButton.pageNumber < 1)
        {
            prevButton.disabled = true;
        }
        else
        {
            prevButton.disabled = false;
        }

        // move code
        SpringPanel.Begin(scrollView.gameObject, nextScroll, 8);
    }

    void SetupWallButtons()
    {
        if(rank > 0)
        {
            Vector3 rankScroll = -walls[rank - 1].transform.localPosition;
            // A strength of 10000, against 8 in the click handlers, makes the spring reach the
            // page almost at once.
            SpringPanel.Begin(scrollView.gameObject, rankScroll, 10000);


            // highlight the wall button
            foreach (DirectionButton wallButton in wallButtons)
            {
                if (wallButton.pageNumber == rank)
                {
                    wallButton.selected.SetActive(true);
                }
                else
                {
                    wallButton.selected.SetActive(false);
                }
            }

            // enable/disable buttons
            if (rank > 1)
            {
                prevButton.disabled = false;
                prevButton.pageNumber = rank - 1;

                nextButton.pageNumber = rank + 1;

                // Page 5 is the last page, so next has nowhere to go.
                if (rank == 5)
                {
                    nextButton.disabled = true;
                }
                else
                {
                    nextButton.disabled = false;
                }
            }
            else
            {
                // Rank 1 shares this branch: next leads to page 2.
                nextButton.disabled = false;
                nextButton.pageNumber = 2;
                prevButton.pageNumber = 0;
                prevButton.disabled = true;
            }
        }
        else
        {
            // A rank of 0 or below shows the first wall, with only next enabled.
            Vector3 firstScroll = -walls[0].transform.localPosition;
            SpringPanel.Begin(scrollView.gameObject, firstScroll, 10000);

            // highlight the wall button
            foreach (DirectionButton wallButton in wallButtons)
            {
                if (wallButton.pageNumber == 1)
                {
                    wallButton.selected.SetActive(true);
                }
                else
                {
                    wallButton.selected.SetActive(false);
                }
            }

            nextButton.disabled = false;
            nextButton.pageNumber = 2;

            prevButton.pageNumber = 0;
            prevButton.disabled = true;
        }

        // Applied after the rank block, so it overrides that block's scroll, highlight and arrow
        // targets.
        if(openWallNumber > 0)
        {
            Vector3 nextScroll = -walls[openWallNumber - 1].transform.localPosition;
            SpringPanel.Begin(scrollView.gameObject, nextScroll, 10000);

            // highlight the wall button
            foreach (DirectionButton wallButton in wallButtons)
            {
                if (wallButton.pageNumber == openWallNumber)
                {
                    wallButton.selected.SetActive(true);
                }
                else
                {
                    wallButton.selected.SetActive(false);
                }
            }

            // enable/disable buttons
            if (openWallNumber > 1)
            {
                prevButton.disabled = false;
                prevButton.pageNumber = openWallNumber - 1;

                nextButton.pageNumber = openWallNumber + 1;

                if (openWallNumber == 5)
                {
                    nextButton.disabled = true;
                }
                else
                {
                    nextButton.disabled = false;
                }
            }
            else
            {
                // Page 1 has no previous page, so prev targets 0 and is disabled.
                nextButton.pageNumber = 2;
                prevButton.pageNumber = 0;
                prevButton.disabled = true;
            }
            
        }
    }
}
