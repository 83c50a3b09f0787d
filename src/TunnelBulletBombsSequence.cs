/*
 * Runs a beat-driven tunnel attack: eight fixed waves of bombs spawn one bomb per beat, explode on
 * one attack beat and advance to the next wave on another. sequenceIndex holds the phase: 0
 * waiting, 1 spawning on simpleBeat, 2 spawning on complexBeat from the seventh wave, 3 finishing,
 * 4 ended, 5 after the end listener's beat. StartSequence arms the attack, and the first beat from
 * this object's own BeatListener moves it to phase 1. A player death before the end drops the
 * phase to 0, and the respawn mutes the fade-in track and restarts from the first wave on the next
 * second attack beat.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TunnelBulletBombsSequence : MonoBehaviour 
{

    public Transform bulletsParent;
    public FlyScrolling flyScrolling;
    public GameObject tunnelBombTemplate;
    public AudioSync fadeInTrack;
    public Transform UpLeftSpawnPos;
    public Transform DownLeftSpawnPos;
    public BeatListener simpleBeat;
    public BeatListener complexBeat;
    public BeatListener attackBeat1;
    public BeatListener attackBeat2;
    public BeatListener endListener;
    public AudioSource testSpawnSound;
    public AudioSource explodeSound;
    public AudioSource endSound;
    
    /// <summary>
    /// Parallel lists: waves_positions[w][b] and waves_flysigns[w][b] together describe bomb b of
    /// wave w, so their lengths must match.
    /// </summary>
    private List<List<Vector3>> waves_positions = new List<List<Vector3>>();
    private List<List<float>> waves_flysigns = new List<List<float>>();
    /// <summary>
    /// Bombs spawned in the current wave that have not yet exploded.
    /// </summary>
    private List<TunnelBulletBomb> currentWave = new List<TunnelBulletBomb>();
    private bool sequenceStarted = false;
    private int sequenceIndex = 0;
    /// <summary>
    /// Makes the start beat work only once; later restarts go through doRestart instead.
    /// </summary>
    private bool hasBeenStarted = false;
    private bool doRestart = false;

    private int wavesIndex = 0;
    private int bombIndex = 0;
    

	void Start () 
    {
        GetComponent<BeatListener>().onBeat += OnBeatListener;
        simpleBeat.onBeat += OnSimpleBeat;
        complexBeat.onBeat += OnComplexBeat;
        attackBeat1.onBeat += OnAttackBeat1;
        attackBeat2.onBeat += OnAttackBeat2;
        endListener.onBeat += OnEndPlaySound;
        
        tunnelBombTemplate.SetActive(false);
        // The flag keeps the template from destroying itself on respawn; SpawnBomb clears it on
        // each clone.
        tunnelBombTemplate.GetComponent<TunnelBulletBomb>().isTemplate = true;

        Globals.player.GetComponent<MyCharacterController>().Killed += Killed;
        Globals.player.GetComponent<MyCharacterController>().Respawned += Respawned;

        GenerateWaves();
	}

    void Killed()
    {
        // Deaths before the start or after the end are ignored. Phase 0 stops spawning, exploding
        // and advancing until the restart.
        if (!sequenceStarted || sequenceIndex >= 4) return;
        sequenceIndex = 0;
    }

    void Respawned()
    {
        if (!sequenceStarted || sequenceIndex >= 4) return;
        // The indices are reset and the list is cleared without destroying anything here, because
        // every live bomb destroys itself on this same Respawned event.
        fadeInTrack.Mute();
        doRestart = true;
        wavesIndex = 0;
        bombIndex = 0;
        currentWave.Clear();
    }

    /// <summary>
    /// Positions are grid units: SpawnBomb multiplies x by 3.5 from the left spawn column and uses
    /// y as an offset from the chosen row. Each of the eight waves holds two to four bombs.
    /// </summary>
    void GenerateWaves()
    {
        List<Vector3> wave1pos = new List<Vector3>();
        List<float> wave1signs = new List<float>();

        wave1pos.Add( new Vector3(1, 0) );
        wave1pos.Add( new Vector3(3, 0) );
        wave1signs.Add(-1);
        wave1signs.Add(-1);
        
        waves_positions.Add(wave1pos);
        waves_flysigns.Add(wave1signs);

        List<Vector3> wave2pos = new List<Vector3>();
        List<float> wave2signs = new List<float>();
        wave2pos.Add( new Vector3(0,  0f) );
        wave2pos.Add( new Vector3(2,  0f) );
        wave2pos.Add( new Vector3(4,  0f) );
        wave2signs.Add(-1);
        wave2signs.Add( 1);
        wave2signs.Add(-1);
        waves_positions.Add(wave2pos);
        waves_flysigns.Add(wave2signs);

        List<Vector3> wave3pos = new List<Vector3>();
        List<float> wave3signs = new List<float>();
        wave3pos.Add( new Vector3(0,  0f) );
        wave3pos.Add( new Vector3(2, 1.5F) );
        wave3pos.Add( new Vector3(4,  0f) );
        wave3signs.Add(-1);
        wave3signs.Add(-1);
        wave3signs.Add(-1);
        waves_positions.Add(wave3pos);
        waves_flysigns.Add(wave3signs);



        List<Vector3> wave4pos = new List<Vector3>();
        List<float> wave4signs = new List<float>();
        wave4pos.Add( new Vector3(4, 0) );
        wave4pos.Add( new Vector3(0, 0) );
        wave4pos.Add( new Vector3(3, 0) );
        wave4pos.Add( new Vector3(1, 0) );
        wave4signs.Add(-1);
        wave4signs.Add(-1);
        wave4signs.Add( 1);
        wave4signs.Add( 1);
        waves_positions.Add(wave4pos);
        waves_flysigns.Add(wave4signs);

        List<Vector3> wave5pos = new List<Vector3>();
        List<float> wave5signs = new List<float>();
        wave5pos.Add( new Vector3(1, -1.5f) );
        wave5pos.Add( new Vector3(1, 0) );
        wave5pos.Add( new Vector3(3, -1.5f) );
        wave5pos.Add( new Vector3(3, 0) );
        wave5signs.Add( 1);
        wave5signs.Add( 1);
        wave5signs.Add( 1);
        wave5signs.Add( 1);
        waves_positions.Add(wave5pos);
        waves_flysigns.Add(wave5signs);

        List<Vector3> wave6pos = new List<Vector3>();
        List<float> wave6signs = new List<float>();
        wave6pos.Add( new Vector3(1,  0) );
        wave6pos.Add( new Vector3(2,  2) );
        wave6pos.Add( new Vector3(2, -2) );
        wave6pos.Add( new Vector3(3,  0) );
        wave6signs.Add(-1);
        wave6signs.Add( 1);
        wave6signs.Add( 1);
        wave6signs.Add(-1);
        waves_positions.Add(wave6pos);
        waves_flysigns.Add(wave6signs);

        List<Vector3> wave7pos = new List<Vector3>();
        List<float> wave7signs = new List<float>();
        wave7pos.Add( new Vector3(0,  0) );
        wave7pos.Add( new Vector3(0, -1) );
        wave7pos.Add( new Vector3(4,  0) );
        wave7pos.Add( new Vector3(4, -1) );
        wave7signs.Add(-1);
        wave7signs.Add(-1);
        wave7signs.Add(-1);
        wave7signs.Add(-1);
        waves_positions.Add(wave7pos);
        waves_flysigns.Add(wave7signs);

        List<Vector3> wave8pos = new List<Vector3>();
        List<float> wave8signs = new List<float>();
        wave8pos.Add( new Vector3(0,  0) );
        wave8pos.Add( new Vector3(2, -1) );
        wave8pos.Add( new Vector3(4,  0) );
        wave8signs.Add(-1);
        wave8signs.Add( 1);
        wave8signs.Add(-1);
        waves_positions.Add(wave8pos);
        waves_flysigns.Add(wave8signs);

    }

    void OnBeatListener()
    {
        if (!hasBeenStarted && sequenceStarted && sequenceIndex == 0)
        {
            sequenceIndex = 1;
            hasBeenStarted = true;
        }
    }



    public void StartSequence()
    {
        sequenceStarted = true;
    }

    void OnEndPlaySound()
    {
        if (sequenceIndex == 4) sequenceIndex++;
    }



    void SpawnBomb()
    {
        // Once every bomb of the wave is out, further spawn beats do nothing.
        if (bombIndex >= waves_positions[wavesIndex].Count) return;
        float flySign = waves_flysigns[wavesIndex][bombIndex];

        Vector3 spawnPos;
        Vector3 targetPos;

        // A negative flySign drops the bomb in from 4 units above the top anchor; a positive one
        // rises from 4 units below the bottom anchor. For example, wave 1's first bomb (x 1, y 0,
        // sign -1) spawns at UpLeft.x + 3.5, UpLeft.y + 4 and stops at UpLeft.y.
        if (flySign < 0)
        {
            spawnPos = new Vector3(UpLeftSpawnPos.position.x + waves_positions[wavesIndex][bombIndex].x * 3.5F, UpLeftSpawnPos.position.y + 4, 0);
            targetPos = new Vector3(UpLeftSpawnPos.position.x + waves_positions[wavesIndex][bombIndex].x * 3.5F, UpLeftSpawnPos.position.y + waves_positions[wavesIndex][bombIndex].y, 0);
        }
        else
        {
            // Both rows take x from UpLeftSpawnPos; only the row height comes from
            // DownLeftSpawnPos.
            spawnPos = new Vector3(UpLeftSpawnPos.position.x + waves_positions[wavesIndex][bombIndex].x * 3.5F, DownLeftSpawnPos.position.y - 4, 0);
            targetPos = new Vector3(UpLeftSpawnPos.position.x + waves_positions[wavesIndex][bombIndex].x * 3.5F, DownLeftSpawnPos.position.y + waves_positions[wavesIndex][bombIndex].y, 0);
        }

        GameObject bombObj = Instantiate(tunnelBombTemplate) as GameObject;
        TunnelBulletBomb bomb = bombObj.GetComponent<TunnelBulletBomb>();
        bombObj.transform.parent = transform;
        bomb.isTemplate = false;
        bomb.InitializeBomb(spawnPos, targetPos, flySign);
        bomb.gameObject.SetActive(true);
        currentWave.Add(bomb);

        // Stopping before playing restarts the clip when spawns come close together.
        testSpawnSound.Stop();
        testSpawnSound.Play();
        bombIndex++;
    }

    void OnSimpleBeat()
    {
        if (sequenceIndex == 1) SpawnBomb();
    }

    void OnComplexBeat()
    {
        if (sequenceIndex == 2) SpawnBomb();
    }

    void OnAttackBeat1()
    {
        if (sequenceIndex != 1 && sequenceIndex != 2) return;
        // The track comes back at the first detonation after a start or a restart.
        if (wavesIndex == 0 ) fadeInTrack.UnMute();


        // Explode destroys each bomb, and removal goes through a second list because currentWave
        // can't be changed while it is being enumerated.
        List<TunnelBulletBomb> bombsToRemove = new List<TunnelBulletBomb>();
        foreach (TunnelBulletBomb bomb in currentWave)
        {
            bomb.Explode();
            bombsToRemove.Add(bomb);
        }
        if (bombsToRemove.Count > 0) explodeSound.Play();

        foreach (TunnelBulletBomb bomb in bombsToRemove)
            currentWave.Remove(bomb);
    }

    void OnAttackBeat2()
    {
        // A pending restart uses up this beat to return to phase 1; Respawned has already reset
        // the indices.
        if (doRestart){ sequenceIndex = 1; doRestart = false; return; }

        if (sequenceIndex == 1 || sequenceIndex == 2)
        {
            wavesIndex++;
            bombIndex = 0;
            // From the seventh wave on, spawns follow complexBeat instead of simpleBeat.
            if (wavesIndex == 6) sequenceIndex = 2;

            // After the eighth wave the index reaches 8, so phase 3 waits for one more attack beat
            // before ending.
            if (wavesIndex >= waves_positions.Count)
                sequenceIndex = 3;
        }
        else if (sequenceIndex == 3)
        {
            // At the end scrolling stops, and every launched bullet is hidden through their shared
            // parent.
            flyScrolling.StopScrolling();
            bulletsParent.gameObject.SetActive(false);
            endSound.Play();
            sequenceIndex = 4;
        }

    }
    
    // Update is called once per frame
	void Update () 
    {
	}
}
