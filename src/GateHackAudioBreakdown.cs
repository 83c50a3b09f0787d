/*
 * Breaks down a given set of audio sources over stopTime seconds after StartBreakDown. Each frame
 * it wobbles their pitch with a sine while pulling it lower, and fades volume from 0.8 ×
 * volumeScale to 0. At the end it stops the sources and resets their pitch to 1. SetAudioSources
 * must be called before the breakdown starts.
 */
using UnityEngine;

public class GateHackAudioBreakdown : MonoBehaviour
{
    private bool isBreakingDown;
    private float breakdownProgress;
    public float stopTime = 2f;
    public float wobbleSpeed = 80f;
    public float wobbleStrength = 0.5f;
    public float volumeScale = 0.5f;

    private System.Collections.Generic.IEnumerable<AudioSource> sources;

    public void SetAudioSources(System.Collections.Generic.IEnumerable<AudioSource> newSources)
    {
        sources = newSources;
    }

    public void StartBreakDown()
    {
        isBreakingDown = true;
        breakdownProgress = 0;
    }
    private float square(float speed)
    {
        return Mathf.Round(Mathf.Sin(Time.time * speed) * 0.5f + 0.5f);
    }

    void Update()
    {
        if (isBreakingDown)
        {
            breakdownProgress += Time.deltaTime / stopTime;
            if (breakdownProgress < 1.0f)
            {
                foreach (var source in sources)
                {
                    // Halfway through, with the defaults, pitch swings between 0 and 1 around 0.5,
                    // at 80 radians per second of game time.
                    source.pitch = 1.0f + Mathf.Sin(Time.time * wobbleSpeed) * wobbleStrength - breakdownProgress;
                    source.volume = Mathf.Lerp(0.8f * volumeScale, 0.0f, breakdownProgress);
                }
            }
            else
            {
                isBreakingDown = false;
                foreach (var source in sources)
                {
                    source.Stop();
                    source.pitch = 1.0f;
                }
            }
        }
    }
}
