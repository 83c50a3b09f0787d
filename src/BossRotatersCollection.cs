/*
 * Runs a group of BossRotater pieces as one rotating boss. ActivateRotaters starts a timer, the
 * first list's pieces enter after half a second, and after two seconds the whole group spins about
 * the world back axis. Beat listeners switch the first list's lasers on and off, but only while
 * the group is active. A hit on a first-list piece reverses the spin.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossRotatersCollection : MonoBehaviour {
    public List<BossRotater> bossRotaters1;
    public List<BossRotater> bossRotaters2;

    public float rotationSpeed = 1.0f;
    public BeatListener activateLasersBeat;
    public BeatListener deactivateLasersBeat; 
    
    private float rotationSign = 1.0f;

    private bool isActive = false;
    private bool wave1Activated = false;
    private float activeTimer = 0.0f;
    private float enterSceneFrac;

    void Start() {
        activateLasersBeat.onBeat += OnActivateLasers;
        deactivateLasersBeat.onBeat += OnDectivateLasers; 

        foreach (BossRotater r in bossRotaters1) {
            r.bossHit += OnBossHit;
        }
    }

    /// <summary>
    /// Each hit flips the sign between 1 and -1, so two hits restore the original direction.
    /// </summary>
    private void OnBossHit(BossRotater rotater) {
        if (rotationSign > 0.0f) {
            rotationSign = -1.0f;
        }
        else {
            rotationSign = 1.0f;
        }
    }

    private void OnActivateLasers() {
        if (!isActive) {
            return;
        }

        foreach (BossRotater r in bossRotaters1) {
            r.ActivateLaser();
        }
    }

    private void OnDectivateLasers() {
        if (!isActive) {
            return;
        }
        
        foreach (BossRotater r in bossRotaters1) {
            r.DeactivateLaser(); 
        }
    }

    public void ActivateRotaters() {
        isActive = true; 
    }

    void Update() {
        if (isActive) {
            activeTimer += Time.deltaTime; 
            // This fraction reaches 1 at two seconds; it only gates the spin below.
            enterSceneFrac = Mathf.InverseLerp(0.0f, 2.0f, activeTimer);

            if (!wave1Activated) {
                if (activeTimer >= 0.5f) {
                    foreach (BossRotater r in bossRotaters1) {
                        r.EnterScene();
                    }
                    wave1Activated = true; 
                }                
            }

           
            if (enterSceneFrac >= 1.0f) {
                // The spin rate is π per second scaled by rotationSpeed, and its direction comes
                // from rotationSign.
                transform.RotateAround(Vector3.back, rotationSpeed * Time.deltaTime * Mathf.PI * rotationSign);
            }
        }
    }
}
