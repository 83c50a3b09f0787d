using UnityEngine;

//Script for spawning a backwards shooting bullet, for fun
public class BallEmitter : MonoBehaviour, IBulletOwner
{

	public GameObject specificSpawnPoint;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	//Called by the bullet, should really just be common in base class
	public void CollectBullet(PlayerReflectionBullet bullet)
	{
		// The bullet is removed before the FSMs hear of the collection.
		bullet.RemoveBullet(false);
		
		//A way to communicate back to PlayMaker
		foreach(PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
		{
			fsm.Fsm.Event ("_BallCollected");
		}
	}
	
	//Called by anyone (should actually be a delegate event / pure interface in base class)
	public GameObject GetGameObject()
	{
		return gameObject;
	}
	
	public void EmitBall()
	{
		// Loads the prefab by path on every emit; a missing prefab makes newBall null.
		GameObject newBall = Instantiate(Resources.Load("Prefabs/PlayerReflectionBullet")) as GameObject;
		PlayerReflectionBullet ball = newBall.GetComponent<PlayerReflectionBullet>();
		
		Vector3 emitPos = transform.position;
		Vector3 emitDir = transform.right;
		
		//Allow bullet to be emitted from a specific point with a specific direction
		if (specificSpawnPoint){
			emitPos = specificSpawnPoint.transform.position;
			emitDir = specificSpawnPoint.transform.right;
		}
		
		ball.SpawnBullet(emitPos, emitDir, PlayerReflectionBullet.BallType.World, this);
		ball.SyncToGrid();
		
		//A way to communicate back to PlayMaker
		foreach(PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
		{
			fsm.Fsm.Event ("_BallEmitted");
		}
	}
}
