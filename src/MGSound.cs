using UnityEngine;
using System.Collections;

/// <summary>
/// The scene's sound effects: one child object with an AudioSource for each, named after it.
/// </summary>
public class MGSound : MonoBehaviour
{
    public AudioSource GetSE(string seName) {
        Transform se = transform.Find(seName);
        if(se) {
            return se.GetComponent<AudioSource>();
        }
        return null;
    }

    public void FadeAllSound(float fadeTime) {
        StartCoroutine(FadeSound(fadeTime));
    }

    /// <summary>
    /// Lowers every volume at the same pace, so that a full one is silent after fadeTime.
    /// </summary>
    private IEnumerator FadeSound(float fadeTime) {
        AudioSource[] sounds = GetComponentsInChildren<AudioSource>();
        for(float time = 0.0f; time < fadeTime; time += Time.deltaTime) {
            yield return null;
            foreach(AudioSource sound in sounds) {
                sound.volume = Mathf.Max(0.0f, sound.volume - Time.deltaTime / fadeTime);
            }
        }
    }
}
