/*
 * Asks SceneManager to load the "Dead" or "Game" scene by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    public void LoadDead()
    {
        SceneManager.LoadScene("Dead");
    }

    public void LoadGame()
    {
        SceneManager.LoadScene("Game");
    }
}
