/*
 * Shows a sprite chosen by the stored language index, grows it from zero scale, holds it for about
 * two seconds, shrinks it and destroys its object. ForceHide stops whatever animation is running
 * and goes straight to shrinking and destroying.
 */
using UnityEngine;
using ELBELIA;

public class LblRecordController : MonoBehaviour 
{
    [SerializeField] Sprite[] sprites;
    private float animationTime = 0.1f;
    
    void Start()
    {
        // sprites needs an entry for every language index DataManager can hold.
        GetComponent<SpriteRenderer>().sprite = sprites[DataManager.Instance.languageIndex];
        transform.localScale = Vector3.zero;
        GetComponent<Animator2D>()
            .StartAnimation(false)
            .ScaleTo(1f, animationTime, default(Easing))
            .Delay(2f)
            .ScaleTo(0f, animationTime, default(Easing))
            .PerformAction(() => RemoveSelf(), 0f);
    }
    
    public void ForceHide()
    {
        GetComponent<Animator2D>().StopAllAnimations();
        GetComponent<Animator2D>()
            .StartAnimation(false)
            .ScaleTo(0f, animationTime, default(Easing))
            .PerformAction(() => RemoveSelf(), 0f);
    }

    public void RemoveSelf()
    {
        Destroy(gameObject);
    }
}
