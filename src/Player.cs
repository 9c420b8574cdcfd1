/*
 * Moves the player within the camera view from Input System messages and fires projectiles upward
 * with a cooldown. OnMove stores the latest direction, and Update applies it each frame and ticks
 * the cooldown. OnFire spawns a shot only on a press, and only when the cooldown has run out.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Player : MonoBehaviour
{
    [SerializeField] private GameObject projectile;
    [SerializeField] private float projectileSpeed = 10f;
    [SerializeField] private float projectileLifetime = 5f;
    [SerializeField] private float fireCooldown = 0.1f;
    [SerializeField] private float moveSpeed = 10f;
    private float cooldown = 0;
    private Vector2 rawInput;

    [SerializeField] private float leftPadding;
    [SerializeField] private float rightPadding;
    [SerializeField] private float topPadding;
    [SerializeField] private float bottomPadding;

    private Vector2 minBounds;
    private Vector2 maxBounds;

    private void Start()
    {
        Camera cam = Camera.main;
        minBounds = cam.ViewportToWorldPoint(new Vector2(0, 0));
        maxBounds = cam.ViewportToWorldPoint(new Vector2(1, 1));
    }

    private void Update()
    {
        Vector2 delta = rawInput * moveSpeed * Time.deltaTime;
        // Clamped to the view edges computed in Start, pulled inward by each padding.
        var newXPos = Mathf.Clamp(transform.position.x + delta.x, minBounds.x + leftPadding, maxBounds.x - rightPadding);
        var newYPos = Mathf.Clamp(transform.position.y + delta.y, minBounds.y + bottomPadding, maxBounds.y - topPadding);
        transform.position = new Vector2(newXPos, newYPos);
        // May go negative, since OnFire only checks that it is not above zero.
        cooldown -= Time.deltaTime;
    }

    private void OnMove(InputValue value)
    {
        rawInput = value.Get<Vector2>();
        // Rounding snaps each axis to -1, 0 or 1, so a stick at (0.7, 0.3) moves as (1, 0).
        rawInput.x = Mathf.Round(rawInput.x);
        rawInput.y = Mathf.Round(rawInput.y);
    }

    private void OnFire(InputValue value)
    {
        if (value.isPressed)
        {
            if(cooldown <= 0)
            {
                cooldown = fireCooldown;
                GameObject instance = Instantiate(projectile, transform.position, Quaternion.identity);
                Rigidbody2D rb = instance.GetComponent<Rigidbody2D>();
                // The shot starts 0.1 units above the player and travels along the player's up
                // axis.
                instance.transform.position = transform.position + new Vector3(0, 0.1f, 0);
                rb.velocity = transform.up * projectileSpeed;
                Destroy(instance, projectileLifetime);
            }
        }
    }
}
