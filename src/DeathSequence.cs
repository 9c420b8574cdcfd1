/*
 * Plays the death scene: a heart at the player's last position beats and breaks, then typed voice
 * lines follow until the game scene loads. Awake starts SummonParticles, which shows the canvas,
 * starts ReadDialogue and, 51 seconds later, sets secret. ReadDialogue checks secret before each
 * random line. Once secret is set or the lines run out, it types secretLines in order and calls
 * LoadGame. Waits use real time, so the time scale does not slow the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DeathSequence : MonoBehaviour
{
    [Header("Sprite")]
    [SerializeField] private GameObject heart;

    [Header("Camera")]
    [SerializeField] private float shakeTime = 0.5f;
    
    [Header("Audio")]
    [SerializeField] private AudioClip heartSound;
    [SerializeField] private AudioClip breakSound;
    [SerializeField] private AudioClip deathMusic;
    
    [Header("Particles")]
    [SerializeField] private ParticleSystem beatParticle;
    [SerializeField] private ParticleSystem breakParticle;

    [Header("Dialogue")]
    [SerializeField] private TextMeshProUGUI textBox;
    [SerializeField] private List<Dialogue> voiceLines;
    [SerializeField] private List<Dialogue> secretLines;

    [SerializeField] private int beats = 3;
    [SerializeField] private float waitTime = 5f;

    private bool secret;

    private Camera cam;
    private Canvas canvas;
    private Vector3 initialPosition;
    private ScoreKeeper scoreKeeper;
    private LevelManager levelManager;
    private AudioSource audioSource;
    private SpriteRenderer heartSprite;

    private void Awake()
    {
        cam = Camera.main;
        initialPosition = cam.transform.position;
        canvas = FindObjectOfType<Canvas>();
        audioSource = GetComponent<AudioSource>();
        levelManager = FindObjectOfType<LevelManager>();
        scoreKeeper = FindObjectOfType<ScoreKeeper>();
        heartSprite = heart.GetComponent<SpriteRenderer>();
        // The player's HealthManager saved this position just before it loaded this scene.
        heart.transform.position = scoreKeeper.GetPlayerPos();
        StartCoroutine(SummonParticles());
    }

    private IEnumerator SummonParticles()
    {
        yield return new WaitForSecondsRealtime(1f);
        while (beats > 0)
        {
            StartCoroutine(ShakeCamera(0.05f));
            ParticleSystem instance = Instantiate(beatParticle, heart.transform.position, Quaternion.identity);
            audioSource.PlayOneShot(heartSound);
            // Destroyed after the system's duration plus its longest particle lifetime, so every
            // particle has faded first.
            Destroy(instance.gameObject, instance.main.duration+instance.main.startLifetime.constantMax);
            yield return new WaitForSecondsRealtime(0.5f);
            // Counts the field itself down. With beats = 3 the heart beats at 1, 1.5 and 2 seconds
            // and breaks at about 2.5 seconds.
            beats--;
        }
        StartCoroutine(ShakeCamera(0.1f));
        audioSource.PlayOneShot(breakSound);
        Instantiate(breakParticle, heart.transform.position, Quaternion.identity);
        heartSprite.enabled = false;
        yield return new WaitForSecondsRealtime(2f);
        audioSource.PlayOneShot(deathMusic);
        canvas.enabled = true;
        StartCoroutine(ReadDialogue());
        yield return new WaitForSecondsRealtime(51f);
        secret = true;
    }

    private IEnumerator ReadDialogue()
    {
        while(voiceLines.Count > 0)
        {
            // Checked only between lines, so a line being typed always finishes.
            if (secret)
            {
                break;
            }
            // Picks a random remaining line. Removing it after typing keeps lines from repeating.
            int index = Random.Range(0, voiceLines.Count);
            textBox.text = "";
            AudioClip voice = voiceLines[index].GetVoice();
            float delay = voiceLines[index].GetDelay();
            string dialogue = voiceLines[index].GetDialogue();
            for (int i = 0; i < dialogue.Length; i++)
            {
                char letter = dialogue[i];
                textBox.text += letter;
                // Each visible character plays the voice clip once, and spaces stay silent.
                if (!letter.Equals(' '))
                {
                    audioSource.PlayOneShot(voice);
                }
                // Per-letter delay from the asset: at 0.05 seconds, a 20-letter line types in one
                // second.
                yield return new WaitForSecondsRealtime(delay);
            }
            voiceLines.RemoveAt(index);
            yield return new WaitForSecondsRealtime(waitTime);
        }
        foreach (Dialogue secret in secretLines)
        {
            textBox.text = "";
            AudioClip voice = secret.GetVoice();
            float delay = secret.GetDelay();
            string dialogue = secret.GetDialogue();
            for (int i = 0; i < dialogue.Length; i++)
            {
                char letter = dialogue[i];
                textBox.text += letter;
                if (!letter.Equals(' '))
                {
                    audioSource.PlayOneShot(voice);
                }
                yield return new WaitForSecondsRealtime(delay);
            }
            yield return new WaitForSecondsRealtime(waitTime);
        }
        levelManager.LoadGame();
    }

    private IEnumerator ShakeCamera(float magnitude)
    {
        float time = shakeTime;
        while(time > 0)
        {
            // Offsets the camera by a random point within a circle of radius magnitude. The radius
            // shrinks 5% each frame, so after 10 frames it is about 0.6 of the start.
            cam.transform.position = initialPosition + (Vector3)Random.insideUnitCircle * magnitude;
            magnitude *= 0.95f;
            time -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Puts the camera back at the position captured in Awake, so it ends unshaken.
        cam.transform.position = initialPosition;
    }
}
