/*
 * Moves a boss cube back and forth between leftPos and rightPos and, on beats, fires one bullet
 * straight down, cloned from bulletTemplate rather than drawn from a pool. Init sets the starting
 * side from startMoveRight, and Reset calls it again so a restart begins from the same side.
 * FixedUpdate drives the movement; fired bullets are tracked in activeBullets until their
 * bulletRemoved event or a reset clears them.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossCubeBulletPan : BossCube 
{
	public GameObject bulletTemplate;
    public bool startMoveRight;
    public float speed;
    public float accel;
    public GameObject leftPos;
    public GameObject rightPos;
    public AudioSource shootSound;

    Vector3 target;
    Vector3 currentVelocity;
    float shootingDelay;
    bool movingRight;

    List<BulletBossBullet> activeBullets = new List<BulletBossBullet>();

	void Start () 
    {
        // The template is kept inactive in the scene so it only serves as the source for
        // Instantiate.
        if (bulletTemplate.active)
            bulletTemplate.SetActive(false);

        if (GetComponent<BeatListener>())
            GetComponent<BeatListener>().onBeat += OnBeat;

        Init();

        base.Start();
	}
	
    void Init()
    {
        movingRight = startMoveRight;

        if (startMoveRight)
        {
            target = rightPos.transform.position;
        }
        else
        {
            target = leftPos.transform.position;
        }
    }

    public override void Reset()
    {
        Init();

        currentVelocity = Vector3.zero;
        gameObject.SetActive(false);

        foreach (var a in activeBullets)
        {
            if (a)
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
    }

    void OnBeat()
    {
        // shootingDelay starts at zero and is only lowered in FixedUpdate, so this check passes on
        // every beat.
        if (shootingDelay <= 0)
        {
            Shoot();
        }
    }

    public override void StartCube()
    {
        // Does not call base.StartCube; it activates the object and fires at once when beat id 0
        // is among the listener's beatIds.
        gameObject.SetActive(true);

        if (GetComponent<BeatListener>().beatIds.Contains(0))
        {
            Shoot();
        }
    }

    void UpdateMove()
    {
        Vector3 d = target - transform.position;
        Vector3 reqVelocity = d.normalized * speed;

        Vector3 dv = reqVelocity - currentVelocity;
        float dvMag = dv.magnitude;

        float dvMagAccel = accel * Time.deltaTime;
        if (dvMagAccel > dvMag)
        {
            dvMagAccel = dvMag;
        }

        currentVelocity += dv.normalized * dvMagAccel;

        // On arriving within 0.5 units the cube turns to the other side, aiming at that side's
        // point shifted by -1 to 0.5 on y, so each pass ends at a slightly different height.
        if (d.magnitude < 0.5f)
        {
            this.movingRight = !this.movingRight;

            if (movingRight)
            {
                this.target = rightPos.transform.position + new Vector3(0, Random.Range(-1f, 0.5f), 0);
            }
            else
            {
                this.target = leftPos.transform.position + new Vector3(0, Random.Range(-1f, 0.5f), 0);
            }
        }

        transform.position += currentVelocity*Time.deltaTime;
    }

    void FixedUpdate()
    {

        UpdateMove();

        shootingDelay -= Time.deltaTime;
        base.FixedUpdate();
    }

	public void  Shoot ()
	{
        if (gameObject.active && !IsFadingOut())
        {
            shootSound.Play();

            GameObject go = Instantiate(bulletTemplate) as GameObject;
            go.transform.position = transform.position;
            go.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(0, -1, 0).normalized);
            go.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;

            activeBullets.Add(go.GetComponent<BulletBossBullet>());
        }
	}

    void BulletRemoved(BulletBossBullet bullet)
    {
        activeBullets.Remove(bullet);
    }

	void  Update () 
    {
	}
}
