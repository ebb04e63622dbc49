/*
 * Shows the tap-to-play prompt and an optional balls button before play begins. Show either
 * animates them in or sets their final state at once. tapOnly leaves the balls button hidden. The
 * button's Image stops taking raycasts while it moves, so it cannot be pressed mid-animation. Hide
 * reverses the entrance and deactivates the object once the prompt has faded.
 */
using UnityEngine;
using ELBELIA;

public class TutorialController : MonoBehaviour {

    [SerializeField]
    private GameObject imageTapToPlay;

    [SerializeField]
    private GameObject btnBalls;

    [SerializeField]
    private Vector2 btnBallsPositionInit;

    [SerializeField]
    private Vector2 btnBallsPosition;

    void Start ()
    {

    } // Start

    private void OnEnable()
    {
        
    }

    private void EnableButtons()
    {
        // The button takes presses through its Image raycast target, so toggling that flag enables
        // or disables it without hiding it.
        btnBalls.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
    } // EnableButtons

    private void DisableButtons()
    {
        btnBalls.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
    } // DisableButtons

    public void Show(bool animated = true, bool tapOnly = false)
    {
        // Ends any pulse or fade still running from an earlier Show or Hide before new ones start.
        imageTapToPlay.GetComponent<Animator2D>().StopAllAnimations();
        
        this.gameObject.SetActive(true);

        if (animated)
        {
            DisableButtons();

            if (tapOnly)
            {
                btnBalls.SetActive(false);
            }
            else
            {
                // The button is reset to its start position, activated and slid in over 0.3 s.
                // Presses are allowed again only after the slide finishes.
                btnBalls.GetComponent<Animator2D>().StopAllAnimations().SetPosition(btnBallsPositionInit).Activate().StartAnimation().MoveTo(btnBallsPosition, 0.3f).PerformAction(EnableButtons, 0);
            }

            imageTapToPlay.GetComponent<Animator2D>().StopAllAnimations().SetOpacity(0).StartAnimation().FadeTo(1, 0.3f);
            // A second animation chain on the prompt: after a 1 s delay it grows to 1.2 and
            // shrinks back over 0.3 s, cycling.
            imageTapToPlay.GetComponent<Animator2D>().StartAnimation().Delay(1).ScaleTo(1.2f, 0.1f).ScaleTo(1, 0.2f).CycleAnimation();
        }
        else
        {
            EnableButtons();
            
            btnBalls.SetActive(!tapOnly);
            btnBalls.GetComponent<RectTransform>().anchoredPosition = btnBallsPosition;
            // Solid white restores full opacity, since an animated Show or Hide may have left the
            // prompt transparent.
            imageTapToPlay.GetComponent<UnityEngine.UI.Image>().color = Color.white;
        } // else
    } // Show

    public void Hide(bool animated = true)
    {
        // Presses are blocked from the start of the hide, including while the button slides away.
        DisableButtons();

        if (animated)
        {
            // The button slides out only if it was shown, so a tapOnly screen skips it.
            if (btnBalls.activeSelf)
            {
                btnBalls.GetComponent<Animator2D>().StopAllAnimations().StartAnimation().MoveTo(btnBallsPositionInit, 0.3f);
            }
            
            imageTapToPlay.GetComponent<Animator2D>().StopAllAnimations();
            // The whole object is deactivated only after the 0.3 s fade ends.
            imageTapToPlay.GetComponent<Animator2D>().StartAnimation().FadeTo(0, 0.3f).PerformAction(Deactivate, 0);
        }
        else
        {
            Deactivate();
        } // else
    } // Hide

    private void Deactivate()
    {
        this.gameObject.SetActive(false);
    } // Deactivate
} // TutorialController
