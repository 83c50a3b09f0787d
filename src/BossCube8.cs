/*
 * Drives a boss cube that hovers around its spawn point and fires four-bullet spreads on beats,
 * taking the bullets from a shared BulletCollection pool. Start hooks the graphics' enabled event
 * to StartCube, which moves the cube to spawnPosTransform and records that spot as the home point
 * Reset returns to. Each bullet it fires is kept in activeBullets and dropped through the bullet's
 * bulletRemoved event, so Reset and BossFightEnded can destroy whatever is still flying.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossCube8 : BossCube 
{
    public BossGfx gfx;
    public Transform spawnPosTransform;
    public float speed;
    public float accel;
    public AudioSource shootSound;
    public bool shootBeforeDeath;
    public BulletCollection bulletCollection;

    Vector3 target;
    Vector3 currentVelocity;
    Vector3 startPosition;
    List<BulletBossBullet> activeBullets = new List<BulletBossBullet>();

    public bool sprayShotWhenDamaged = true;

	void Start () 
    {
        if(gfx)
        {
            gfx.enabled += StartCube;
        }
	
        GetComponent<BeatListener>().onBeat += Shoot;

        base.Start();

        // Until StartCube runs, the home point is wherever the cube sits in the scene; StartCube
        // overwrites it with the spawn position.
        target = transform.position;
        startPosition = transform.position;
	}

    void StartCube()
    {
        startPosition = spawnPosTransform.transform.position;
        transform.position = spawnPosTransform.transform.position;

        base.StartCube();
    }

    void Enable()
    {
    }

    public override void LaserHit(Weapon laser)
    {
        // Fires before base.LaserHit processes the hit.
        if (shootBeforeDeath)
            Shoot();

 
        base.LaserHit(laser);
    }

    public override void Reset()
    {
        transform.position = startPosition;
        currentVelocity = Vector3.zero;

        gameObject.SetActive(false);

        foreach (var a in activeBullets)
        {
            if(a)
                a.DestroyBullet();
        }

        activeBullets.Clear();

        base.Reset();
    }

    public override void BossFightEnded()
    {
        foreach (var a in activeBullets)
        {
            if(a)
                a.DestroyBullet();
        }

        activeBullets.Clear();

        base.BossFightEnded();
    }

    public void Shoot()
    {
        if (!gameObject.active)
            return;

        // The sound plays whenever the object is active, even on beats where the checks below stop
        // the volley.
        shootSound.Play();
        if (IsDamaged() || IsFadingOut() || !IsStarted())
            return;

        List<Vector3> dirs = new List<Vector3>();

        // Two steep shots about 17 degrees either side of straight down, since (0.3, 1) normalized
        // is roughly (0.29, 0.96), then two 45-degree diagonals.
        dirs.Add(new Vector3(-0.3f,-1,0).normalized);
        dirs.Add(new Vector3(0.3f, -1, 0).normalized);

        dirs.Add(new Vector3(-1, -1, 0).normalized);
        dirs.Add(new Vector3(1, -1, 0).normalized);

        foreach(var a in dirs)
        {
           GameObject go = bulletCollection.GetNextInactiveBullet().gameObject;
           go.transform.position = transform.position;
           go.GetComponent<BulletBossBullet>().InitializeBullet(a);
           // A pooled bullet reused later keeps the handler of its last use, so it is taken off
           // before it is added again.
           go.GetComponent<BulletBossBullet>().bulletRemoved -= BulletRemoved;
           go.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;

           activeBullets.Add(go.GetComponent<BulletBossBullet>());
        }
    }

    void BulletRemoved(BulletBossBullet bullet)
    {
        activeBullets.Remove(bullet);
    }

    void UpdateMove()
    {
        Vector3 d = target - transform.position;
        Vector3 reqVelocity = d.normalized * speed;

        Vector3 dv = reqVelocity - currentVelocity;
        // This is the plain magnitude; clamping the step to it stops the velocity
        // overshooting the required velocity.
        float dvMag = dv.magnitude;

        float dvMagAccel = accel * Time.deltaTime;
        if (dvMagAccel > dvMag)
        {
            dvMagAccel = dvMag;
        }

        currentVelocity += dv.normalized * dvMagAccel;

        if (d.magnitude < 0.2f)
        {
            // A new target is picked only within 0.2 units of the old one; offsets run from -0.5
            // to 0.25, so the wander area reaches twice as far down and left as up and right.
            this.target = startPosition + new Vector3(Random.Range(-0.5f, 0.25f), Random.Range(-0.5f, 0.25f), 0);
        }

        transform.position += currentVelocity*Time.deltaTime;
    }

    void  Update()
    {
        if (!isStarted)
        {
            // Deactivating the object also stops this Update, so the cube stays hidden until
            // something else reactivates it.
            gameObject.SetActive(false);
            gfx.EnableGfx(false);
            return;
	    }

        // Movement and the inherited FixedUpdate both run once per rendered frame here, scaled by
        // Time.deltaTime.
        UpdateMove();
	    FixedUpdate();
    }
}
