/*
 * Holds health and contact logic for the player, enemies, blocks and projectiles, with the player
 * and projectile flags choosing the role. Trigger events only record the last overlapping
 * collider, and Update applies its effect every frame while that overlap lasts. Projectiles score
 * and damage any non-player, then take 1 damage themselves. Other objects damage the player, which
 * then ignores hits for iframe seconds.
 */
using UnityEngine;

public class HealthManager : MonoBehaviour
{
    [SerializeField] private int damage = 1;
    [SerializeField] private int health = 1;
    [SerializeField] private int scoreMod = 5;
    [SerializeField] private float iframe = 5f;
    [SerializeField] private bool player;
    [SerializeField] private bool projectile;
    [SerializeField] private ParticleSystem whiteSplode;
    [SerializeField] private ParticleSystem yellowSplode;

    private Collider2D lastCollision;
    private LevelManager levelManager;
    private ScoreKeeper scoreKeeper;
    private float hitTimer;
    private bool colliding;
    /// <summary>
    /// False during post-hit invulnerability. Update counts hitTimer down and restores it.
    /// </summary>
    private bool canHit = true;
    private bool golden;

    public void Awake()
    {
        hitTimer = iframe;
        scoreKeeper = FindObjectOfType<ScoreKeeper>();
        levelManager = FindObjectOfType<LevelManager>();
    }

    public int GetHealth() { return health; }

    /// <summary>
    /// At zero or below, the object is destroyed. A dying player first saves its position for the
    /// death scene and loads that scene.
    /// </summary>
    public void Hit(int dmg)
    {
        health -= dmg;
        if(health <= 0)
        {
            if(player)
            {
                scoreKeeper.SetPlayerPos(gameObject.transform.position);
                levelManager.LoadDead();
            }
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if(colliding)
        {
            var enemy = lastCollision.GetComponent<HealthManager>();
            if(enemy && enemy.canHit) {
                if(projectile && !enemy.player)
                {
                    scoreKeeper.ModifyScore(enemy.scoreMod);
                    enemy.Hit(damage);
                    if(enemy.golden) { enemy.PlayParticles(yellowSplode); }
                    else { enemy.PlayParticles(whiteSplode); }
                    // The projectile pays 1 health per hit, so a 1-health shot is destroyed by its
                    // first target.
                    Hit(1);
                }
                else if (!projectile && enemy.player)
                {
                    enemy.Hit(damage);
                    enemy.PlayParticles(yellowSplode);
                    enemy.canHit = false;
                    // Skips the hurt sound when health is exactly zero.
                    if (enemy.health != 0)
                    {
                        enemy.gameObject.GetComponent<AudioSource>().Play();
                    }
                }
            }
        }
        // Runs only during invulnerability and resets to iframe, so each hit grants the full
        // window.
        if(!canHit) { hitTimer -= Time.deltaTime; }
        if (hitTimer <= 0)
        {
            hitTimer = iframe;
            canHit = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        lastCollision = collision;
        colliding = true;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Only the most recent collider clears the flag. Leaving an earlier one keeps colliding
        // set.
        if (collision == lastCollision) { colliding = false; }
    }

    private void PlayParticles(ParticleSystem particle)
    {
        ParticleSystem instance = Instantiate(particle, gameObject.transform.position, Quaternion.identity);
        Destroy(instance.gameObject, instance.main.duration + instance.main.startLifetime.constantMax); 
    }

    public void SetGolden()
    {
        golden = true;
        // Golden pieces are worth ten times as much, so 5 becomes 50.
        scoreMod *= 10;
    }
}
