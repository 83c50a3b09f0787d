/*
 * Mixes the first level's boss-fight audio, mostly by muting and unmuting synced loops in response
 * to player, weapon and boss events. The first boss-cube hit switches from the pre-boss track to
 * the hit loop and starts a timer that FixedUpdate advances. Hit and miss swaps only take effect
 * once that timer passes half a second. The left and right shooting sounds play while their side
 * still has an undamaged cube, and they go quiet when the bomber stage starts or the player
 * respawns. Dying clears the first-hit state, so the sequence starts over on the next first hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level1BossSound : MonoBehaviour {
    public AudioSyncLayer bossLayer;
    public AudioSync preBoss;
    public WeaponLaser weaponLaser;
    public BossCube firstBossCube;
    public BossGfx firstBossCubeGFX;
    public Level1BossSequence bossSequence;
    public AudioSync weaponLoop;
    public AudioSync respawnLoop;
    public AudioSync bossHitLoop;
    public AudioSync bossMissLoop;
    public AudioSync bomberHitLoop;
    public AudioSync bomberMissLoop;

    public List<BossCube> leftcubes;
    public List<BossCube> rightcubes;

    public AudioSync shootLeft;
    public AudioSync shootRight;

    public AudioSyncLayer bossFightFinishedSoundLayer;

    private float timeAfterFirstHit; 
    private bool bomberStarted = false;

    private bool startShootSoundActive = false;
    private float startShootSoundTimer = 0.0f;

    private bool firstHit = false; 
    
    // Use this for initialization
    void Start () {
        if (!enabled) {
            return;
        }

        firstBossCube.hit += OnFirstBossHit;
        firstBossCubeGFX.transformFinished += OnFirstBossCubeFinished;

        Globals.player.GetComponent<MyCharacterController>().Killed += OnKilled;
        Globals.player.GetComponent<MyCharacterController>().Respawned += OnRespawned;
        bossSequence.bossHit += OnBossCubeHit;
        weaponLaser.hitEvent += OnWeaponHit;
        weaponLaser.missEvent += OnWeaponMiss;
        weaponLaser.preShotEvent += OnWeaponPreShot; 
        bossSequence.bomberStarted += OnBomberStarted;
        bossSequence.bossFightFinished += OnBossFinished;

	}

    private void OnBossFinished() {
        bossLayer.Stop();
        bossFightFinishedSoundLayer.Play(); 
    }

    /// <summary>
    /// A death resets the first-hit and bomber flags, so the half-second grace period and the
    /// bomberStarted guard begin again.
    /// </summary>
    private void OnKilled() {
        startShootSoundActive = false;
        startShootSoundTimer = 0.0f;
        bomberStarted = false;
        firstHit = false;
        timeAfterFirstHit = 0.0f;
    }

    private void OnRespawned() {
        startShootSoundActive = false;
        bossLayer.Mute();

        shootLeft.Mute();
        shootRight.Mute();
        // respawnLoop is only unmuted if it is already playing; this method does not start it.
        if (respawnLoop.audio.isPlaying) {
            respawnLoop.UnMute();
        }
    }

    /// <summary>
    /// The delayed start of the shooting sounds is armed only after the first hit. FixedUpdate then
    /// unmutes both sides half a second later if the player is alive.
    /// </summary>
    private void OnFirstBossCubeFinished() {
        if (!firstHit) {
            return;
        }
        startShootSoundActive = true;
        startShootSoundTimer = 0.0f;
    }

    private void OnFirstBossHit(BossCube cube) {
        preBoss.Stop();
        bossHitLoop.UnMute();
        respawnLoop.Mute();
        firstHit = true;
        // weaponLoop is started and then muted at once so it keeps running silently;
        // OnWeaponPreShot decides when it is heard.
        weaponLoop.Play();
        weaponLoop.Mute();
    }

    private void OnBossCubeHit(BossCube cube) {
        if (cube == firstBossCube) {
            return;
        }

        if (bomberStarted) {
            return;
        }

        if (Globals.player.GetComponent<MyCharacterController>().IsDead()) {
            return;
        }
        // Both sides are muted first, and each side is then unmuted if at least one of its cubes
        // is undamaged. A side whose cubes are all damaged stays silent.
        shootLeft.Mute();
        shootRight.Mute();

        foreach (BossCube leftCube in leftcubes) {
            if (!leftCube.IsDamaged()) {
                shootLeft.UnMute();
                break;
            }
        }

        foreach (BossCube rightCube in rightcubes) {
            if (!rightCube.IsDamaged()) {
                shootRight.UnMute();
                break;
            }
        }
        
    }

    private void OnBomberStarted() {
        bossHitLoop.Mute();
        bossMissLoop.Mute();

        bomberHitLoop.UnMute();

        bomberStarted = true;

        shootLeft.Mute();
        shootRight.Mute();
        
    }

    private void OnWeaponPreShot(bool b) {
        // weaponLoop is audible only before the first hit and only when the pre-shot flag is true;
        // after the first hit every pre-shot mutes it.
        if (!firstHit && b) {
            weaponLoop.UnMute();
        }
        else {
            weaponLoop.Mute();
        }
        
    }

    /// <summary>
    /// Every child AudioSource that does not loop is stopped on each hit, before the grace check, so
    /// this happens even inside the first half second; the synced loops play on.
    /// </summary>
    private void OnWeaponHit() { 
        foreach (AudioSource source in GetComponentsInChildren<AudioSource>()) {
            if (!source.loop)
                source.Stop();
        }
        // The hit loops swap only after half a second has passed since the first hit; before that
        // the current mix is kept.
        if (timeAfterFirstHit < 0.5f) {
            return;
        }
        if (!bomberStarted) {
            bossHitLoop.UnMute();
            bossMissLoop.Mute();
        }
        else {
            bomberHitLoop.UnMute();
            bomberMissLoop.Mute();
        }
    }

    private void OnWeaponMiss() {
        
        if (!firstHit) {
            return;
        }
        
        // The miss check needs more than 0.5 while the hit check only needs 0.5, so at exactly 0.5
        // a hit swaps the loops but a miss does not.
        if (timeAfterFirstHit > 0.5f) {
            if (!bomberStarted) {
                bossMissLoop.UnMute();
                bossHitLoop.Mute();
            }
            else {
                bomberHitLoop.Mute();
                bomberMissLoop.UnMute();
            }
        }
    }
	
    /// <summary>
    /// Time.deltaTime holds the fixed step inside FixedUpdate, so each call adds one physics step
    /// to the timers.
    /// </summary>
    void FixedUpdate() {
        
        if (firstHit) {
            timeAfterFirstHit += Time.deltaTime; 
        }
        
        if (startShootSoundActive) {
            startShootSoundTimer += Time.deltaTime;
            if (startShootSoundTimer > 0.5f) {
                if (!Globals.player.GetComponent<MyCharacterController>().IsDead()) {
                    shootLeft.UnMute();
                    shootRight.UnMute();
                }
                startShootSoundActive = false;
            }

        }
    }
}
