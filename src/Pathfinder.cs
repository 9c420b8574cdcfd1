/*
 * Moves an enemy along its wave's waypoints at the wave's move speed, easing its rotation toward
 * each new heading. It destroys the enemy after the last waypoint.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pathfinder : MonoBehaviour
{
    private EnemySpawner enemySpawner;
    private WaveConfigSO waveConfig;
    private List<Transform> waypoints;
    private int waypointIndex;
    private float time;
    private float previousAngle = 0;

    private void Awake()
    {
        enemySpawner = FindObjectOfType<EnemySpawner>();
    }

    private void Start()
    {
        // Read in Start, right after the spawner instantiated this object, so it gets the wave
        // being spawned.
        waveConfig = enemySpawner.GetCurrentWave();
        waypoints = waveConfig.GetWaypoints();
        transform.position = waypoints[waypointIndex].position;
    }

    private void Update()
    {
        if(waypointIndex < waypoints.Count)
        {
            var targetPosition = waypoints[waypointIndex].position;
            Vector2 normalized = ((Vector2)waypoints[waypointIndex].position - (Vector2)transform.position).normalized;
            // Subtracting 90 points the object's local up, rather than its right, at the target.
            float angle = Mathf.Atan2(normalized.y, normalized.x)*Mathf.Rad2Deg-90;
            float ease = Mathf.LerpAngle(previousAngle, angle, time);
            // time runs from 0 to 1 at turnSpeed per second. With turnSpeed 12.5, a turn takes
            // 0.08 seconds.
            if (time < 1) { time += Time.deltaTime * waveConfig.GetTurnSpeed(); }
            transform.eulerAngles = new Vector3(0, 0, ease);
            var movement = waveConfig.GetMoveSpeed() * Time.deltaTime;
            transform.position = Vector2.MoveTowards(transform.position, targetPosition, movement);
            if(transform.position == targetPosition)
            {
                previousAngle = transform.eulerAngles.z;
                time = 0;
                waypointIndex++;
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
