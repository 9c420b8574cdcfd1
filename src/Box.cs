/*
 * Sends the object straight down at fallSpeed units per second and destroys it once it passes the
 * bottom edge of the camera view.
 */
using UnityEngine;

public class Box : MonoBehaviour
{
    [SerializeField] private float fallSpeed = 2.5f;

    private Rigidbody2D rigidBody;
    private float bottomOfScreen;

    private void Start()
    {
        bottomOfScreen = Camera.main.ViewportToWorldPoint(Vector2.zero).y;
        rigidBody = GetComponent<Rigidbody2D>();
        rigidBody.velocity = new Vector3(0, -fallSpeed, 0);
    }

    private void Update()
    {
        if(gameObject.transform.position.y < bottomOfScreen) { Destroy(gameObject); }
    }
}
