using UnityEngine;
using System.Collections.Generic;

//Script that is a return hole/glass for balls reflected from the player, but fires an event that returns the ball
public class BallHitReturn : MonoBehaviour, IBulletReceiver
{
	
	//Should the return hole only communicate with player-reflected bullets?
	public bool onlyPlayerBalls;
	
	private List<PlayerReflectionBullet> ballsHit = new List<PlayerReflectionBullet>();
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	private bool CorrectBallType(PlayerReflectionBullet ball)
	{
		if (onlyPlayerBalls)
		{
			// Only Green and Blue balls pass when onlyPlayerBalls is set.
			if (ball.GetBallType() == PlayerReflectionBullet.BallType.Green)
				return true;
			if (ball.GetBallType() == PlayerReflectionBullet.BallType.Blue)
				return true;
			
			return false;
		}else{
			return true;
		}
	}
	
	//Script interface call received when a bullet hits this collider
	public void BulletHit(RaycastHit hitInfo, Bullet bullet)
	{
		PlayerReflectionBullet ball = bullet as PlayerReflectionBullet;
		
		if (ball && CorrectBallType(ball))
		{
			// Subscribes once per ball, so a ball that hits again does not send _BallReturned
			// twice.
			if (!ballsHit.Contains(ball))
			{
				ballsHit.Add(ball);
				ball.BallReturned += BallReturned;
			}
			
			foreach(PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
			{
				fsm.Fsm.Event ("_BallHitReturnHit");
			}
		}
	}
	
	//Call from the ball
	private void BallReturned(PlayerReflectionBullet ball)
	{
		foreach(PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
		{
			fsm.Fsm.Event ("_BallReturned");
		}
		
		// Dropped from the list after return so a later hit subscribes it afresh.
		ballsHit.Remove (ball);
	}
}
