/*
 * Holds one spoken line as an asset: its voice clip, a font asset, the per-letter typing delay in
 * seconds and the text, each read through a getter.
 */
using TMPro;
using UnityEngine;

[CreateAssetMenu]
public class Dialogue : ScriptableObject
{
    [SerializeField] private AudioClip voice;
    [SerializeField] private TMP_Asset font;
    [SerializeField] private float delay = 0.05f;
    [SerializeField] private string dialogue = "Lorem ipsum dolor sit amet";

    public AudioClip GetVoice()
    {
        return voice;
    }

    public TMP_Asset GetFont()
    {
        return font;
    }
    
    public string GetDialogue()
    {
        return dialogue;
    }

    public float GetDelay()
    {
        return delay;
    }
}
