/*
 * Spreads shots from several boss cubes across beats: when both queues are empty it queues every
 * active cube, then a beat fires the next BossCube8 or, if none is queued, up to two BossCube4s.
 * The queues are cleared when the player respawns.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletBossSequence : MonoBehaviour 
{
    public List<BossCube8> bossCubes8;
    public List<BossCube4> bossCubes4;

    List<BossCube8> shootQueue8 = new List<BossCube8>();
    List<BossCube4> shootQueue4 = new List<BossCube4>();

	void Start () 
    {
       GetComponent<BeatListener>().onBeat += OnBeat;
       Globals.player.GetComponent<MyCharacterController>().Respawned += Killed;
	}
	
    void Killed()
    {
        shootQueue8.Clear();
        shootQueue4.Clear();
    }

    void OnBeat()
    {
        if (shootQueue8.Count == 0 && shootQueue4.Count == 0)
        {
            foreach (var a in bossCubes8)
            {
                if (a.gameObject.active)
                {
                    shootQueue8.Add(a);
                }
            }

            foreach (var a in bossCubes4)
            {
                if (a.gameObject.active)
                {
                    shootQueue4.Add(a);
                }
            }
        }

        for (int i = 0; i < 2; i++)
        {
            if (shootQueue8.Count > 0)
            {
                BossCube8 b8 = shootQueue8[0];
                b8.Shoot();
                shootQueue8.RemoveAt(0);
                // Adding 2 ends the outer loop, so at most one BossCube8 fires per beat: i becomes
                // 2 here and 3 after the loop step.
                i += 2;
            }
            else
            {
                for (int j = 0; j < 2; j++)
                {
                    if (shootQueue4.Count > 0)
                    {
                        BossCube4 b4 = shootQueue4[0];
                        b4.Shoot();
                        shootQueue4.RemoveAt(0);
                        // A BossCube4 shot also ends the outer loop, but the inner loop still lets
                        // a second one fire on the same beat.
                        i += 2;
                    }
                }
            }
        }
    }

	void  Update () 
    {

    }
}
