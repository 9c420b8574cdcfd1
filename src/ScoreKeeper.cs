/*
 * Keeps one score object alive across scene loads. Later copies are deactivated and destroyed.
 */
using UnityEngine;

public class ScoreKeeper : MonoBehaviour
{
    private static ScoreKeeper instance;
    /// <summary>
    /// Static, so the saved player position is shared no matter which copy is asked.
    /// </summary>
    private static Vector3 playerPos = Vector3.zero;
    private int score;

    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Deactivating first hides the copy from FindObjectOfType before Destroy takes effect
            // at frame end.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }

    public int GetScore()
    {
        return score;
    }

    public void ModifyScore(int mod)
    {
        score += mod;
        Debug.Log("Modified score to " + score);
    }

    public void ResetScore()
    {
        score = 0;
    }

    public Vector3 GetPlayerPos()
    {
        return playerPos;
    }

    public void SetPlayerPos(Vector3 pos)
    {
        playerPos = pos;
    }
}
