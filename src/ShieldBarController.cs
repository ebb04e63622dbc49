/*
 * Shows a shield bar while the player is active and has shield left. Update tracks a visible flag
 * and moves between three cases. When the shield appears, the icon drops in from y = 50 with a
 * bounce and all three parts fade in. While shown, the fill follows the shield value. When the
 * shield runs out, the bar animates away if the player is still active, or HideBar hides it at
 * once otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

public class ShieldBarController : MonoBehaviour {

    [SerializeField]
    private GameObject icon;

    [SerializeField]
    private GameObject bar;

    [SerializeField]
    private GameObject border;

    /// <summary>
    /// Tracks whether the bar was last shown, so the appear and disappear animations start once per
    /// change rather than every frame.
    /// </summary>
    private bool visible = false;
    private Image iconImage;
    private Image barImage;
    private Image borderImage;
    private RectTransform iconTransform;

	void Start ()
    {
        iconImage = icon.GetComponent<Image>();
        barImage = bar.GetComponent<Image>();
        borderImage = border.GetComponent<Image>();
        iconTransform = icon.GetComponent<RectTransform>();

        // The bar starts hidden until Update sees an active shield.
        this.HideBar();
	} // Start
	
	void Update ()
    {
        PlayerController player = PlayerController.instance;
        bool shieldIsActive = (player != null) && player.state == PlayerState.Active && player.shieldValue > 0;

        if (!visible && shieldIsActive)
        {
            visible = true;
            icon.SetActive(true);
            bar.SetActive(true);
            border.SetActive(true);

            // The appear animation always starts from a fixed state: icon at y = 50 and every part
            // fully transparent.
            iconTransform.anchoredPosition = new Vector2(iconTransform.anchoredPosition.x, 50);
            Color hideColor = Color.white;
            hideColor.a = 0;
            iconImage.color = hideColor;
            barImage.color = hideColor;
            borderImage.color = hideColor;

            // The icon moves to -10 and then settles at 0, each step taking 0.1 s, giving a small
            // bounce; the fade runs as a separate 0.2 s animation at the same time.
            icon.GetComponent<Animator2D>().StartAnimation().MoveTo(new Vector2(iconTransform.anchoredPosition.x, -10), 0.1f).MoveTo(new Vector2(iconTransform.anchoredPosition.x, 0), 0.1f);
            icon.GetComponent<Animator2D>().StartAnimation().FadeTo(1, 0.2f);
            bar.GetComponent<Animator2D>().StartAnimation().FadeTo(1, 0.2f);
            border.GetComponent<Animator2D>().StartAnimation().FadeTo(1, 0.2f);
        }
        else if (visible)
        {
            if (shieldIsActive)
            {
                // The fill is the shield as a fraction of DataManager.shieldMax; for example, 30
                // of 60 fills half the bar.
                barImage.fillAmount = PlayerController.instance.shieldValue / DataManager.Instance.shieldMax;
            }
            else
            {
                // The shield running out during play gets the reverse bounce and fade. The objects
                // stay active at zero alpha, and the next appearance resets them.
                if (player != null && player.state == PlayerState.Active)
                {
                    visible = false;

                    icon.GetComponent<Animator2D>().StartAnimation().MoveTo(new Vector2(iconTransform.anchoredPosition.x, -10), 0.1f).MoveTo(new Vector2(iconTransform.anchoredPosition.x, 50), 0.1f);
                    icon.GetComponent<Animator2D>().StartAnimation().FadeTo(0, 0.2f);
                    bar.GetComponent<Animator2D>().StartAnimation().FadeTo(0, 0.2f);
                    border.GetComponent<Animator2D>().StartAnimation().FadeTo(0, 0.2f);
                }
                else
                {
                    // With no player, or a player that is not active, the bar is switched off at
                    // once without animation.
                    this.HideBar();
                } // else
            } // else
        } // else

    } // Update

    private void HideBar()
    {
        visible = false;
        icon.SetActive(false);
        bar.SetActive(false);
        border.SetActive(false);
    } // HideBar
} // ShieldBarController
