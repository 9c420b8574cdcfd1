/*
 * Shows the player's health on a slider and the score as text, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIControls : MonoBehaviour
{
    [Header("Health")]
    [SerializeField] private Slider healthSlider;
    [SerializeField] private HealthManager playerHealth;

    [Header("Score")]
    [SerializeField] private TextMeshProUGUI scoreText;
    
    private ScoreKeeper scoreKeeper;

    private void Start()
    {
        scoreKeeper = FindObjectOfType<ScoreKeeper>();
        // Resets the score each time this scene starts.
        scoreKeeper.ResetScore();
        healthSlider.maxValue = playerHealth.GetHealth();
    }

    private void Update()
    {
        healthSlider.value= playerHealth.GetHealth();
        // Nine zero-padded digits, so a score of 50 shows as 000000050.
        scoreText.text = scoreKeeper.GetScore().ToString("000000000");
    }
}
