/*
 * A boss piece that starts hidden and, once EnterScene is called, slides in over one second from a
 * point offset along its own up axis. Its laser beam's renderer and Killer component are always
 * switched together. A laser hit turns its material black and raises bossHit with the piece itself
 * as the argument.
 */
using UnityEngine;

public class BossRotater : MonoBehaviour, IWeaponLaserReceiver {
    private const float startDist = 5.0f;
    
    public GameObject laserBeam;
    
    public delegate void BossRotaterEvent(BossRotater boss);
    public event BossRotaterEvent bossHit;

    private Vector3 startDiff;

    void Start() {
        DeactivateLaser();
        gameObject.SetActive(false); 
        // The piece is parked startDist (5) units along its up axis, and startPos keeps the placed
        // position as the point the slide ends on.
        startDiff = transform.up * startDist;
        startPos = transform.position;
        transform.position += startDiff; 
    }
    public void LaserHit(Weapon laser) {
        renderer.material.color = Color.black;
        if (bossHit != null) {
            bossHit(this);
        }
    }

    public void EnterScene() {
        gameObject.SetActive(true);
        isActive = true; 
    }

    public void ActivateLaser() {
        laserBeam.renderer.enabled = true;
        laserBeam.GetComponent<Killer>().SetKillerEnabled(true);
    }
    public void DeactivateLaser() {
        
        laserBeam.renderer.enabled = false;
        laserBeam.GetComponent<Killer>().SetKillerEnabled(false);
    }

    private bool isActive = false;
    private float activeTimer = 0.0f;
    private Vector3 startPos = Vector3.zero;
    private bool hasEntered = false; 

    void Update() {
        if (isActive) {
            activeTimer += Time.deltaTime;
            if (!hasEntered) {
                // Mapping 0..1 makes the slide last one second: at activeTimer 0.25 the piece is a
                // quarter of the way back from startPos + startDiff, and frac clamps at 1, which
                // ends the slide.
                float frac = Mathf.InverseLerp(0.0f, 1.0f, activeTimer);
                transform.position = Vector3.Lerp(startPos + startDiff, startPos, frac);
                if (frac >= 1.0f) {
                    hasEntered = true;
                }
            }
        }        
        
    }

    
}
