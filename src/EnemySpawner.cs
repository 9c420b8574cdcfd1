/*
 * Spawns enemies and rows of blocks from the top of the screen. SpawnEnemies goes through
 * waveConfigs in order and repeats the list while looping is set. For each wave it sets
 * currentWave, which each new enemy's Pathfinder reads, then spawns a head and a run of body
 * pieces one spawn interval apart. CreateBlocks, only while looping, drops a row with one gap
 * every blockCooldown seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    [SerializeField] private float blockCooldown = 5f;
    [SerializeField] private bool looping; 
    [SerializeField] private GameObject head;
    [SerializeField] private GameObject body;
    [SerializeField] private GameObject block;
    [SerializeField] private List<WaveConfigSO> waveConfigs = new List<WaveConfigSO>();
    
    private WaveConfigSO currentWave;
    private float timeBetweenWaves = 3f;
    private float topOfScreen;
    private int totalWaves;

    private void Start()
    {
        topOfScreen = Camera.main.ViewportToWorldPoint(Vector2.up).y;
        Application.targetFrameRate = 60;
        StartCoroutine(SpawnEnemies());
        StartCoroutine(CreateBlocks());
    }

    private IEnumerator SpawnEnemies()
    {
        yield return new WaitForSeconds(1f);
        do {
            foreach (WaveConfigSO wave in waveConfigs)
            {
                currentWave = wave;
                // Derives the spawn interval and turn speed from the wave's move speed before any
                // enemy uses them.
                currentWave.SetValues();
                List<GameObject> enemies = new List<GameObject>();
                enemies.Add(head);
                // Body count grows by one per completed wave: random 0.34, five enemies and two
                // earlier waves give 4 + 5 + 2 = 11 bodies.
                int numBody = (int)(Random.value * 10 + 1) + wave.GetEnemyCount() + totalWaves;
                for(int i = 0; i < numBody; i++)
                {
                    enemies.Add(body);
                }
                // Adds between -1.5 and +1.5 seconds for this wave only. The value is reset to 3
                // after the wait.
                timeBetweenWaves += (Random.value - 0.5f) * 3;

                for (int i = 0; i < enemies.Count; i++)
                {
                    var newEnemy = Instantiate(enemies[i], currentWave.GetStartingWaypoint().position, Quaternion.identity, transform);
                    // The upper bound of Range is exclusive, so a body is golden 1 time in 99 and
                    // the head 1 in 4.
                    if ((i != 0 && Random.Range(1, 100) == 1) || (i == 0 && Random.Range(1, 5) == 1))
                    {
                        newEnemy.GetComponent<HealthManager>().SetGolden();
                        newEnemy.GetComponent<SpriteRenderer>().color = Color.yellow;
                    }
                    yield return new WaitForSeconds(currentWave.GetSpawnTime());
                }
                yield return new WaitForSeconds(timeBetweenWaves);
                timeBetweenWaves = 3;
                totalWaves++;
            }
        } while (looping);
    }

    private IEnumerator CreateBlocks()
    {
        yield return new WaitForSecondsRealtime(1f);
        while(looping) {
            // Number of blocks placed before the gap, 0 to 17, across 18 columns from -4.25 to
            // 4.25.
            int offset = Random.Range(0, 18);
            for (float x = -4.25f; x <= 4.25f; x+=0.5f)
            {
                if(offset != 0) {
                    var newBlock = Instantiate(block, new Vector3(x, topOfScreen), Quaternion.identity, transform);
                    if (Random.Range(1, 100) == 1)
                    {
                        newBlock.GetComponent<HealthManager>().SetGolden();
                        newBlock.GetComponent<SpriteRenderer>().color = Color.yellow;
                    }
                    offset--;
                }
                else {
                    // Skips 1, 1.5 or 2 units plus the loop's own step, leaving 3, 4 or 5 empty
                    // columns unless the row ends first. offset then goes negative, so each row
                    // has one gap.
                    x += (int)(Random.value*3+2) / 2f;
                    offset--;
                }
            }
            yield return new WaitForSecondsRealtime(blockCooldown);
        }
    }

    public WaveConfigSO GetCurrentWave() { return currentWave; }
}
