/*
 * Stores one wave's path, enemy count and speeds. The path's child transforms, in order, are the
 * waypoints, and the first is the spawn point.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Wave Config", fileName = "New Wave Config")]
public class WaveConfigSO : ScriptableObject
{
    [SerializeField] private Transform pathPrefab;
    [SerializeField] private int numEnemies = 5;
    [SerializeField] private float moveSpeed = 5f;
    [SerializeField] private float turnSpeed = 10f;
    private float timeBetweenSpawn = 0.5f;

    public void SetValues() {
        // Keeps enemies 0.6 units apart on the path: at moveSpeed 5 they spawn every 0.12 seconds
        // and turn at 12.5.
        timeBetweenSpawn = 0.6f/moveSpeed;
        turnSpeed = moveSpeed * 2.5f;
    }

    public float GetSpawnTime() { return timeBetweenSpawn; }

    public float GetTurnSpeed() { return turnSpeed; }

    public int GetEnemyCount() { return numEnemies; }

    public Transform GetStartingWaypoint() { return pathPrefab.GetChild(0); }

    public List<Transform> GetWaypoints() {
        var waypoints = new List<Transform>();
        foreach(Transform child in pathPrefab)
        {
            waypoints.Add(child);
        }
        return waypoints;
    }

    public float GetMoveSpeed() { return moveSpeed; }
}
