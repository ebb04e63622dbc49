/*
 * Destroys its object once the player is more than 8 units above this object's y plus height.
 */
using UnityEngine;

public class ObjectController : MonoBehaviour 
{
    public float height;

    void FixedUpdate()
    {
        float length = PlayerController.instance.transform.position.y - transform.position.y - height;
        if (length > 8f)
        {
            Destroy(gameObject);
        }
    }
}
