/*
 * Moves a bear diagonally down the screen in zigzag legs and drops footprints behind it through
 * GameplayController. Start picks a random side and lays a trail of ten older prints. After that,
 * each Update step moves the bear and turns it when a leg runs out. ChangeDirection also runs on
 * any trigger contact. prevPosition is shared by ChangeDirection and Update: it is reset each time
 * a print is placed, so a new print appears after the bear moves more than 0.2 units in x.
 */
using UnityEngine;

public class BearController : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Units per second along x; each step also drops y by half as much, so the walk slopes down.
    /// </summary>
    private float speed = 0.3f;
    private float pathLength;
    private int xDirection = 1;
    private Vector3 prevPosition = Vector3.zero;
    
    // Start is called before the first frame update
    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        
        // With xDirection at zero, ChangeDirection picks a random side instead of reversing the
        // current one.
        xDirection = 0;
        ChangeDirection();
        
        // The trail starts at the first print's offset and steps 0.2 back in x and 0.1 up in y,
        // which is the way the bear came from. The loop index i is passed as timeOffset, so the
        // farthest print (i = 9) lives 1 s and the nearest lives 10 s.
        Vector3 position = new Vector3(prevPosition.x - xDirection * 0.1f, prevPosition.y - 0.2f, 0);
        for (float i = 0; i < 10; i++)
        {
            position.x -= 0.2f * xDirection;
            position.y += 0.1f;
            GameplayController.instance.AddBearStepsOnPosition(position, spriteRenderer.flipX, i);
        }
    }

    private void ChangeDirection()
    {
        // Zero picks -1 or 1 at random; any other value is negated.
        xDirection = xDirection == 0 ? Random.Range(0, 2) == 0 ? -1 : 1 : -xDirection;
        spriteRenderer.flipX = xDirection < 0;
        pathLength = Random.Range(0.8f, 2.5f);

        // Keeps x within ±2.7. For example, at x = 2.0 heading right with a leg of 1.5, the end
        // would be 3.5, so the leg is cut to 0.7.
        if (Mathf.Abs(transform.position.x + pathLength * xDirection) > 2.7f)
        {
            pathLength = 2.7f - Mathf.Abs(transform.position.x);
        }
        
        prevPosition = transform.position;
        GameplayController.instance.AddBearStepsOnPosition(new Vector3(prevPosition.x - xDirection * 0.1f, prevPosition.y - 0.2f, 0), spriteRenderer.flipX);
    }

    // Update is called once per frame
    private void Update()
    {
        // A spent leg only turns the bear in this frame; movement resumes on the next frame.
        if (pathLength <= 0)
        {
            ChangeDirection();
            return;
        }
        
        // Frame time is capped at 0.1 s so a hitch can't make the bear jump.
        float speedOffset = Time.deltaTime > 0.1f ? 0.1f : Time.deltaTime;
        Vector3 position = transform.position;
        float deltaSpeed = speedOffset * speed;
        pathLength -= deltaSpeed;
        // A negative pathLength is overshoot, and adding it trims the last step to end exactly at
        // the leg's end. For example, with 0.01 left and a step of 0.03, pathLength becomes -0.02
        // and the step becomes 0.01.
        if (pathLength <= 0)
        {
            deltaSpeed += pathLength;
        }
        position.x += deltaSpeed * xDirection;
        position.y -= deltaSpeed * 0.5f;
        
        if (Mathf.Abs(prevPosition.x - position.x) > 0.2f)
        {
            prevPosition = position;
            GameplayController.instance.AddBearStepsOnPosition(new Vector3(position.x - xDirection * 0.1f, position.y - 0.2f, 0), spriteRenderer.flipX);
        }
        
        // Removed once the player is more than 8 units past it, that is, scrolled well off
        // screen.
        if (PlayerController.instance.transform.position.y - position.y > 8)
        {
            Destroy(gameObject);
        }
        else
        {
            transform.position = position;
            // Lower y gives a higher order, so objects nearer the bottom draw on top. The same
            // formula is used for every spawned object.
            spriteRenderer.sortingOrder = (int)(-position.y * 100);    
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        ChangeDirection();
    }
}
