/*
 * Activates the about screen, lets the sibling BaseMenuController run its 0.2 s show sequence, and
 * opens a page whose address comes from RSettings.
 */
using UnityEngine;

public class AboutMenuController : MonoBehaviour
{
    public void Show(bool animated = true)
    {
        gameObject.SetActive(true);
        GetComponent<BaseMenuController>().Show(animated, 0.2f);
    }
    #region Button Handling
    public void BtnVisitPagePressed()
    {
        Application.OpenURL(RSettings.GetString("FacebookPage"));
    }
    #endregion
}
