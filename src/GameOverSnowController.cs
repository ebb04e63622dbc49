/*
 * Plays one background snow tile's appearance: the tile starts hidden at a tenth of its size in
 * colorInit. After the given delay its Image is enabled and it moves to first sibling, drawing
 * behind the other tiles, while it scales to full size and fades to colorTarget over 0.1 s.
 */
using ELBELIA;
using UnityEngine;
using UnityEngine.UI;

public class GameOverSnowController : MonoBehaviour
{
    [SerializeField]
    private Color colorInit;

    [SerializeField]
    private Color colorTarget;

    private Image image;

    public void Animate(float delay)
    {
        gameObject.SetActive(true);
        image = GetComponent<Image>();

        image.enabled = false;

        image.color = colorInit;

        transform.localScale = Vector3.one * 0.1f;

        GetComponent<Animator2D>()
            .StartAnimation()
            .PerformAction(Activate, delay)
            .ScaleTo(1f, 0.1f);

        GetComponent<Animator2D>()
            .StartAnimation()
            .Delay(delay)
            .FadeTo(colorTarget, 0.1f);
    }

    private void Activate()
    {
        image.enabled = true;
        transform.SetAsFirstSibling();
    }
}
