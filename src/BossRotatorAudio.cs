/*
 * Drives the sound of a cube-attack boss fight by reacting to beat listeners, cube hits, spawns
 * and attacks, the pattern's part-done events and player respawns. Start wires every handler and
 * gathers the eight attack and eight retreat chords into lists indexed by the boss progress index
 * minus one. Each part-done event swaps music layers and sets muteGun. The next mute-gun beat
 * consumes that flag to silence the gun and the rotate sound until the following resume beat.
 * After part two, each initial-cube hit restarts the rotation chord quietly, and Update fades its
 * volume back up over 25 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossRotatorAudio : MonoBehaviour {
    /// <summary>
    /// This scale is applied to rotationChord's starting volume each time it restarts; Update
    /// raises the volume back to full.
    /// </summary>
    private const float rotationChordScaleDownVolume = 0.65f;
    
    public DirectionCubeInitial initialCube;
    public DirectionCubePattern pattern;
    public SphereBossControls controls; 
    public List<DirectionCubeAttack> directionCubes;

    public AudioSync warp;
    public AudioSync bd;
    public AudioSync layer0;
    public AudioSync layer1;
    public AudioSync layer2;
    public AudioSync shoot;
    public AudioSync rotate;
    public AudioSync chord1_attack0;
    public AudioSync chord1_attack1;
    public AudioSync chord1_attack2;
    public AudioSync chord1_attack3;
    public AudioSync chord1_attack4;
    public AudioSync chord1_attack5;
    public AudioSync chord1_attack6;
    public AudioSync chord1_attack7;
    public AudioSync chord1_retreat0;
    public AudioSync chord1_retreat1;
    public AudioSync chord1_retreat2;
    public AudioSync chord1_retreat3;
    public AudioSync chord1_retreat4;
    public AudioSync chord1_retreat5;
    public AudioSync chord1_retreat6;
    public AudioSync chord1_retreat7;
    public AudioSync rotationChord;
    public AudioSync endSound;

    public BeatListener muteAllAttackBeat;

    public BeatListener startKick;
    public BeatListener startLayer0;
    public BeatListener startShoot;
    public BeatListener shootBeat;
    public BeatListener muteGunAfterWarpBeat;
    public BeatListener resumeGunAfterWarpBeat;

    /// <summary>
    /// Both lists are filled in Start in order 0 to 7, so list position equals progress index minus
    /// one.
    /// </summary>
    private List<AudioSync> chords = new List<AudioSync>();
    private List<AudioSync> retreatChords = new List<AudioSync>();

    private float retreatStartVolume = 0.0f; 
    private float rotationChordStartVolume = 0.0f;
    
    private int chordsIndex = 0;

    private bool shootActive = false;

    private bool blinkStarted = false;

    private float rotationChordPlayTime = 0.0f; 

    private bool muteGun = false;
    private bool resumeGun = false;

    private bool part2IsDone = false;
    private bool part3IsDone = false; 

    // Use this for initialization
    void Start () {
        Globals.player.GetComponent<MyCharacterController>().Respawned += OnKilled;

        startKick.onBeat += OnStartKick;
        startLayer0.onBeat += OnStartLayer0;
        startShoot.onBeat += OnStartShoot;
        shootBeat.onBeat += OnShootBeat;
        muteGunAfterWarpBeat.onBeat += OnMuteGunAfterWarpBeat;
        resumeGunAfterWarpBeat.onBeat += OnResumeGunAfterWarpBeat;
        initialCube.cubeHit += OnInitialCubeHit;
        pattern.part1DoneEvent += Part1Done;
        pattern.part2DoneEvent += Part2Done;
        pattern.part3DoneEvent += Part3Done;
        muteAllAttackBeat.onBeat += OnMuteAllAttackBeat;
        foreach (DirectionCubeAttack cube in directionCubes) {
            cube.attack += OnCubeAttack;
        }

        pattern.attack += OnCubesSpawn;
        initialCube.spawn += OnInitialSpawn;

        chords.Add(chord1_attack0);
        chords.Add(chord1_attack1);
        chords.Add(chord1_attack2);
        chords.Add(chord1_attack3);
        chords.Add(chord1_attack4);
        chords.Add(chord1_attack5);
        chords.Add(chord1_attack6);
        chords.Add(chord1_attack7);

        retreatChords.Add(chord1_retreat0);
        retreatChords.Add(chord1_retreat1);
        retreatChords.Add(chord1_retreat2);
        retreatChords.Add(chord1_retreat3);
        retreatChords.Add(chord1_retreat4);
        retreatChords.Add(chord1_retreat5);
        retreatChords.Add(chord1_retreat6);
        retreatChords.Add(chord1_retreat7);

        // The retreat volume is read from the first retreat clip only and reused for every retreat
        // chord.
        retreatStartVolume = chord1_retreat0.audio.volume;
        rotationChordStartVolume = rotationChord.audio.volume; 
    }

    private void OnShootBeat() {
    }

    private void OnMuteAllAttackBeat() {
    }

    private void OnInitialSpawn(DirectionCubeInitial cube) {
        chords[0].Stop();
        chords[0].Play();
    }

    private void OnCubesSpawn() {
        // The progress index is shifted to zero-based and clamped at 0; e.g. index 3 plays
        // chord1_attack3's neighbour chord1_attack2, and index 0 still plays chord1_attack0.
        int index = pattern.GetBossProgressIndex() - 1;
        index = Mathf.Max(index, 0);

        chords[index].Stop();
        chords[index].Play();
    }

    private void OnCubeAttack(DirectionCubeAttack cube) {
        if (part3IsDone) {
            return;
        }
        int index = pattern.GetBossProgressIndex() - 1;
        index = Mathf.Max(index, 0);
        retreatChords[index].Stop();
        retreatChords[index].Play();
        if (index == 8) {
            retreatChords[index].audio.volume = retreatStartVolume * 0.4f;
        }
        else {
            retreatChords[index].audio.volume = retreatStartVolume;
        }
    }

    private void OnKilled() {
        bd.Mute();
        if (!layer2.audio.mute) {
            layer2.Mute();
            layer2.UnMute(); 
        }

        // After part two the rotation chord stops on respawn, and the next initial-cube hit starts
        // it again.
        if (part2IsDone) {
            rotationChord.Stop();
        }
    }

    private void OnStartKick() {
    }

    private void OnStartLayer0() {
    }

    private void OnStartShoot() {
        shoot.UnMute(); 
    }

    private void OnInitialCubeHit(DirectionCube cube) {
        bd.UnMute(); 
        if (!blinkStarted) {
            layer0.UnMute();
            blinkStarted = true;
        }
        // Once part two is done, every initial-cube hit restarts the rotation chord at the reduced
        // volume, resets the fade timer Update uses, and mutes layer2.
        if (part2IsDone) {
            rotationChord.Play();
            rotationChordPlayTime = 0.0f;
            rotationChord.audio.volume = rotationChordStartVolume * rotationChordScaleDownVolume;
            layer2.Mute();
            
        }
    }

    private void OnMuteGunAfterWarpBeat() {
        // muteGun is a one-shot flag set by the part-done handlers. This beat turns it into
        // resumeGun, so the resume beat undoes exactly one mute. It also makes the controls skip
        // their next shot.
        if (muteGun) {
            muteGun = false;
            resumeGun = true;
            shoot.audio.mute = true;
            rotate.Mute();
            controls.SkipNextShot();

            // After part three the gun clip is stopped outright, so the later resume only unmutes
            // a stopped clip.
            if (part3IsDone) {
                shoot.Stop();
            }

        }
    }

    private void OnResumeGunAfterWarpBeat() {
        if (resumeGun) {
            resumeGun = false;
            shoot.audio.mute = false;
            rotate.UnMute();
        }
    }

    /// <summary>
    /// Parts one and two both restart warp and skip the initial cube's next spawn beat; they differ
    /// in which layers they swap.
    /// </summary>
    private void Part1Done() {
        muteGun = true;
        initialCube.SkipNextSpawnBeat();
        warp.Stop();
        warp.Play();
        bd.Mute(); 
        layer0.Stop();
        layer1.UnMute(); 
    }

    private void Part2Done() {
        part2IsDone = true;

        muteGun = true;
        initialCube.SkipNextSpawnBeat();
        warp.Stop();
        warp.Play();

        bd.Stop(); 
        layer1.Stop();
        layer2.UnMute();
    }

    private void Part3Done() {
        endSound.Play();

        // The end sound is started and then moved one second into its clip.
        endSound.audio.time = 1.0f;
        rotationChord.Stop();
        bd.Stop(); 
        layer2.Stop();
        rotate.Stop(); 
        muteGun = true;
        part3IsDone = true; 
    }
	
	// Update is called once per frame
    void Update() {
        // While the chord plays, its volume ramps linearly from the scaled start to full over 25
        // seconds; e.g. a start volume of 1 gives 0.65 at 0 s and 0.825 at 12.5 s.
        if (rotationChord.audio.isPlaying) {
            rotationChordPlayTime += Time.deltaTime;
            float frac = Mathf.InverseLerp(0.0f, 25.0f, rotationChordPlayTime);
            rotationChord.audio.volume = Mathf.Lerp(rotationChordStartVolume * rotationChordScaleDownVolume, rotationChordStartVolume, frac); 
        }
	}
}
