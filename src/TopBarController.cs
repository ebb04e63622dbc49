/*
 * Shows a top bar whose coin, shield, score and remove-ads parts are turned on by bit flags. The
 * bar slides between y = 400 and y = 0 on Show and Hide. UpdateActiveElements stores the last flag
 * set so OnEnable can apply it again.
 */
using UnityEngine;
using ELBELIA;

public class TopBarController : MonoBehaviour {

    [SerializeField]
    private GameObject coinsValue;

    [SerializeField]
    private GameObject shieldProgress;

    [SerializeField]
    private GameObject scoreValue;

    [SerializeField]
    private GameObject btnRemoveAds;

    /// <summary>
    /// Off-screen rest position for the bar. HideBtnRemoveAds also uses it as a relative offset.
    /// </summary>
    private Vector2 positionInit = new Vector2(0, 400);

    void Start ()
    {

    } // Start

    private void OnEnable()
    {
        // Reapplies the stored flags whenever the bar is enabled, which also rechecks whether ad
        // removal has been bought.
        UpdateActiveElements(barElements);
    }

    /// <summary>
    /// Coins only, until Show passes another set.
    /// </summary>
    private TopBarElements barElements = TopBarElements.Coins;

    private void UpdateActiveElements(TopBarElements elements)
    {
        barElements = elements;

        coinsValue.SetActive(((elements & TopBarElements.Coins) != 0));
        shieldProgress.SetActive(((elements & TopBarElements.Shield) != 0));
        scoreValue.SetActive(((elements & TopBarElements.Score) != 0));
        // The remove-ads button needs both its flag and an unpurchased ad removal.
        btnRemoveAds.SetActive(((elements & TopBarElements.RemoveAds) != 0) && !DataManager.Instance.removeAdsPurchased);

        // Puts the button back at its resting spot, undoing any earlier HideBtnRemoveAds slide.
        btnRemoveAds.GetComponent<Animator2D>().SetPosition(new Vector2(0, -80));
    }



    public void Show(TopBarElements elements, bool animated = true)
    {
        this.UpdateActiveElements(elements);

        this.gameObject.SetActive(true);

        scoreValue.GetComponent<NumberController>().value = DataManager.Instance.scoreValue;

        // Stopping first keeps an unfinished Hide, which ends by deactivating, from switching off
        // the bar that is being shown.
        GetComponent<Animator2D>().StopAllAnimations();

        if (animated)
        {
            GetComponent<RectTransform>().anchoredPosition = positionInit;
            GetComponent<Animator2D>().StartAnimation().MoveTo(Vector2.zero, 0.3f);
        }
        else
        {
            GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        } // else
    } // Show

    public void Hide(bool animated = true)
    {
        this.GetComponent<Animator2D>().StopAllAnimations();

        if (animated)
        {
            // The bar slides up to the rest position over 0.3 s and is deactivated only when the
            // move finishes.
            this.GetComponent<Animator2D>().StartAnimation().MoveTo(positionInit, 0.3f).Deactivate();
        }
        else
        {
            this.gameObject.SetActive(false);
        } // else
    } // Hide

    public void HideBtnRemoveAds(bool animated = true)
    {
        if (btnRemoveAds.activeSelf)
        {
            if (animated)
            {
                // MoveBy shifts the button 400 units up from where it is now, and the button is
                // deactivated afterwards.
                btnRemoveAds.GetComponent<Animator2D>().StartAnimation().MoveBy(positionInit, 0.3f).Deactivate();
            }
            else
            {
                btnRemoveAds.SetActive(false);
            } // else
        }
    }
} // TopBarController
