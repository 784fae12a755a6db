/*
 * Plays the assigned AudioSource once, a set number of seconds after Start; WaitForSeconds uses
 * scaled time, so a timeScale of 0 holds playback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurnOnAudioAfter : MonoBehaviour
{
    [SerializeField] AudioSource target;
    [SerializeField] float after;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(TurnOnAudioAfterCoroutine(after));
    }

    IEnumerator TurnOnAudioAfterCoroutine(float after)
    {
        yield return new WaitForSeconds(after);
        target.Play();
    }
}
