/*
 * Runs the level's boss fight as a series of cube waves built from wave1 and wave2. FixedUpdate
 * watches the current wave and, once every cube in it is damaged, fades the wave out and starts a
 * two-second timer; OnBeat then starts the next wave on the first beat after the timer runs out.
 * Clearing the last wave ends the fight instead. The player's Killed event cancels a pending wave
 * change, and Respawned rewinds to the first wave and resets every wave cube.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level1BossSequence : MonoBehaviour 
{
    const float nextWaveTime = 2f;

    public delegate void BossEvent(BossCube cube);
    public event BossEvent bossHit;

    public delegate void BossSequenceEvent();
    public event BossSequenceEvent bomberStarted;
    public event BossSequenceEvent bossFightFinished;

    public WeaponLaser weaponLaser;
    public List<BossCube> wave1;
    public List<BossCube> wave2;

    public List<List<BossCube>> waves = new List<List<BossCube>>();

    public List<BossCube4> finalCubes;
    public Animation deadBossAnimation;
    public ScreenFlash spawnWaveFlash;
    public AudioSource spawnWaveSound;
    public AudioSource finishedSound;

    public GameObject arenaBlocker;
    public Transform arenaBlockerPos;
    public GameObject arenaEndWall;

    int currentWave;

    Vector3 arenaBlockerStartPos;
    Renderer[] deadBossAnimationRenderers;
    int finalCubeHitCount;

    bool setNextWave;
    float nextWaveTimer;

    bool bossFinished;

    public CameraZone camZoneToDisable;

	void Start () 
    {
        GetComponent<BeatListener>().onBeat += OnBeat;

        waves.Add(wave1);
        waves.Add(wave2);
        
        Globals.player.GetComponent<MyCharacterController>().Respawned += Respawned;
        Globals.player.GetComponent<MyCharacterController>().Killed += Killed;

        arenaBlockerStartPos = arenaBlocker.transform.position;

        foreach (var a in wave1)
        {
            a.hit += CubeHit;
        }

        foreach (var a in wave2)
        {
            a.hit += CubeHit;
        }

        foreach (var a in finalCubes)
        {
            a.finalCubeHit += FinalCubeHit;
        }

        // The dead-boss animation stays invisible until the fourth final-cube hit shows it.
        deadBossAnimationRenderers = deadBossAnimation.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < deadBossAnimationRenderers.Length; i++)
        {
            Renderer r = deadBossAnimationRenderers[i];
            r.enabled = false;
        }
	}

    void CubeHit(BossCube cube)
    {
        // Any hit on a wave cube moves the arena blocker into place; Respawned puts it back.
        arenaBlocker.transform.position = arenaBlockerPos.position;

        if (bossHit != null)
        {
            bossHit(cube);
        }
    }

    void FinalCubeHit(BossCube bossCube)
    {
        // Counts hit events, not distinct cubes, so a cube reported twice counts twice.
        finalCubeHitCount++;

        if (finalCubeHitCount == 3)
        {
            for (int i = 0; i < finalCubes.Count; i++)
            {
                BossCube4 b = finalCubes[i];
                if (!b.IsDamaged())
                {
                    // bomberStarted is raised once per undamaged final cube, not once per third
                    // hit, and each such cube evolves.
                    if (bomberStarted != null)
                    {
                        bomberStarted();
                    }

                    b.Evolve();
                }
            }
        }
        else if(finalCubeHitCount == 4)
        {
            for (int i = 0; i < deadBossAnimationRenderers.Length; i++)
            {
                Renderer r = deadBossAnimationRenderers[i];
                r.enabled = true;
            }

            // The animation is placed where the cube that delivered this fourth hit sits, and
            // plays at triple speed.
            deadBossAnimation.transform.position = bossCube.transform.position;
            deadBossAnimation[deadBossAnimation.clip.name].speed = 3f;
            deadBossAnimation.Play();
        }
    }

    void Killed()
    {
        // Dropping setNextWave cancels a pending wave change; FixedUpdate can set it again once
        // the player is alive.
        setNextWave = false;
    }

    void Respawned()
    {
        finalCubeHitCount = 0;
        arenaBlocker.transform.position = arenaBlockerStartPos;
        currentWave = 0;

        for (int j = 0; j < waves.Count; j++)
        {
            List<BossCube> wave = waves[j];
            for (int i = 0; i < wave.Count; i++)
            {
                BossCube b = wave[i];
                b.Reset();
            }
        }
    }

    void OnBeat()
    {
        // bossFinished stops the index from stepping past the last wave, since setNextWave is
        // still true after the final wave is cleared.
        if (nextWaveTimer < 0 && setNextWave && !bossFinished)
        {
            currentWave++;

            setNextWave = false;
            spawnWaveFlash.StartFlash();
            spawnWaveSound.Play();

            if (waves[currentWave].Count > 0)
            {
                for (int j = 0; j < waves[currentWave].Count; j++)
                {
                    BossCube cube = waves[currentWave][j];
                    cube.WaveStarted();
                }
            }
        }
    }


	void FixedUpdate () 
    {
        nextWaveTimer -= Time.deltaTime;

        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();

        // setNextWave keeps this from firing again for a wave already cleared, and the dead check
        // pauses the test while the player is dead.
        if (!setNextWave && !player.IsDead())
        {
            bool allCubesHit = true;
            for (int i = 0; i < waves[currentWave].Count; i++)
            {
                BossCube b = waves[currentWave][i];
                if (!b.IsDamaged())
                {
                    allCubesHit = false;
                }
            }

            if (allCubesHit)
            {
                // The laser is told to skip its next shot as the cleared wave starts fading out.
                weaponLaser.SkipNextShoot();
                for (int i = 0; i < waves[currentWave].Count; i++)
                {
                    BossCube b = waves[currentWave][i];
                    b.StartFadeOut();
                }
                nextWaveTimer = nextWaveTime;

                setNextWave = true;

                // With the two waves added in Start, this is true when currentWave is 1.
                if (currentWave + 1 == waves.Count)
                {
                    finishedSound.Play();
                    weaponLaser.WeaponFinished();

                    for (int i = 0; i < waves[currentWave].Count; i++)
                    {
                        BossCube b = waves[currentWave][i];
                        b.BossFightEnded();
                    }

                    spawnWaveFlash.StartFlash();

                    bossFinished = true;

                    if (bossFightFinished != null)
                    {
                        bossFightFinished();
                    }

                    ProgressAndAchivements.Level1Completed();

                    camZoneToDisable.EnableBlendOut();
                    arenaEndWall.SetActive(false);
                }
            }
        }
	}

	void  Update () 
    {
	}
}
