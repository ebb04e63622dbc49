/*
 * Fades out and removes one footprint sprite. It lives liveTime minus timeOffset seconds and stays
 * opaque until five seconds remain, then its alpha falls linearly to zero. timeOffset has to be
 * set before Start runs, which GameplayController does right after instantiating it.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class BearStepsController : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    [HideInInspector]
    public float timeOffset;

    private float liveTime = 10;
    private float timeout;
    private Color color = Color.white;
    
    // Start is called before the first frame update
    void Start()
    {
        // For example, timeOffset 3 gives 7 s of life, and fading begins after 2 s.
        timeout = liveTime - timeOffset;
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        timeout -= Time.deltaTime;
        if (timeout <= 0)
        {
            Destroy(gameObject);
        }
        else if (timeout < 5)
        {
            // With 2.5 s left, alpha is 0.5.
            color.a = timeout / 5;
            spriteRenderer.color = color;
        }
    }
}
