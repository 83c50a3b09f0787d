/*
 * On each beat from flipBeat, turns levelToFlip upside down or back: Euler (0, 180, 180) equals a
 * half turn about X. It then re-places the player at a ground position that
 * GetProperGroundSpawnPos derives from playerPosInsideLevel.
 */
using UnityEngine;

public class UpDownFlip : MonoBehaviour {

    public Transform levelToFlip;
    public Transform playerPosInsideLevel;
    public BeatListener flipBeat;

    bool flipped = false;

    void Start()
    {
        flipBeat.onBeat += OnFlipBeat; 
    }

    void OnFlipBeat()
    {
        if (!flipped)
        {
            // Written before the rotation so that, if this transform sits inside the level, it
            // turns with it and carries the player's spot to the flipped place.
            playerPosInsideLevel.position = Globals.player.transform.position;
            levelToFlip.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 180.0f));
            var pos = Globals.player.GetComponent<MyCharacterController>().GetProperGroundSpawnPos(playerPosInsideLevel.position, true);
            Debug.Log("test: " + pos);
            Globals.player.transform.position = pos;
            flipped = true;
        }
        else
        {
            playerPosInsideLevel.position = Globals.player.transform.position;
            levelToFlip.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
            var pos = Globals.player.GetComponent<MyCharacterController>().GetProperGroundSpawnPos(playerPosInsideLevel.position, true);
            Debug.Log("test: " + pos);
            Globals.player.transform.position = pos;
            flipped = false;
        }

    }

	// Update is called once per frame
	void Update () {
	
	}
}
