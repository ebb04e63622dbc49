/*
 * Shared show sequence for a menu panel: it activates the panel, cancels its running animations,
 * paints the background with the stored colour and hides both game bars. The bars then return with
 * this menu's chosen elements, at once or, when animated, after the delay with a popup sound.
 */
using UnityEngine;
using ELBELIA;

public class BaseMenuController : MonoBehaviour
{
	[SerializeField]
	private GameObject background;
	[SerializeField]
	private Color backgroundColor;
	
	[HideInInspector]
	public TopBarElements topBarElements = TopBarElements.Coins;
	
	[HideInInspector]
	public BottomBarElements bottomBarElements = BottomBarElements.PopupMenu;
	
    public void Show(bool animated = true, float delay = 0.2f)
    {
        gameObject.SetActive(true);
		GetComponent<ELBELIA.Animator2D>().StopAllAnimations();
		background.SetActive(true);
		background.GetComponent<UnityEngine.UI.Image>().color = backgroundColor;
		GameStateController.instance.HideTopBar(false);
		GameStateController.instance.HideBottomBar(false);
        
        if(animated)
		{
			// Animator2D calls the action after the delay; StopAllAnimations above cancels one
			// still pending from an earlier Show.
			GetComponent<ELBELIA.Animator2D>().StartAnimation().PerformAction(ShowTopAndBottomAnimated, delay);
		}
		else
		{
			ShowTopAndBottom();
		}
    }
	
	private void ShowTopAndBottom()
	{
		GameStateController.instance.ShowTopBar(topBarElements, false);
		GameStateController.instance.ShowBottomBar(bottomBarElements, false);
	}
	
	private void ShowTopAndBottomAnimated()
	{
		GameStateController.instance.PlayPopupSound();
		GameStateController.instance.ShowTopBar(topBarElements, true);
		GameStateController.instance.ShowBottomBar(bottomBarElements, true);
	}
	
	public void UpdateBackgroundColor(Color color)
	{
		// The colour is stored as well as applied, so later Show calls reuse it instead of the
		// inspector value.
		backgroundColor = color;
		background.GetComponent<UnityEngine.UI.Image>().color = backgroundColor;
	}
}
