/*
 * Runs a boss cube that drifts around its start point while its facing sweeps between down-left
 * and down-right, and on beats either toggles a laser beam or, once damaged, fires a partly aimed
 * bullet instead. FixedUpdate moves and turns the cube; OnBeat picks what to fire from IsDamaged
 * and laserIsOn. Start records the position and rotation that Reset restores, and OnEnable shows
 * the outline with the beam off each time the object is activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossCubeLaser : BossCube 
{
	public GameObject bulletTemplate;
    public AudioSource shootSound;
    public GameObject laserBeamOutline;
    public GameObject laserBeam;
    public bool startSearchLeft;
    public float speed;
    public float accel;
    public float maxWide = 5;
    public float rotSpeed = 0.5f;

    bool laserIsOn;
    bool searchLeft;
    Quaternion startRotation;
    Vector3 startPos;

    Vector3 targetPos;
    Vector3 currentVelocity;

    List<BulletBossBullet> activeBullets = new List<BulletBossBullet>();

    protected override void Start () 
    {
        if (bulletTemplate.active)
            bulletTemplate.SetActive(false);

        startPos = transform.position;
        startRotation = transform.rotation;

        targetPos = transform.position;
        currentVelocity = Vector3.zero;

        searchLeft = startSearchLeft;
	
        GetComponent<BeatListener>().onBeat += OnBeat;

        base.Start();
	}

    void OnEnable()
    {
        laserBeamOutline.SetActive(true);
        laserBeam.SetActive(false);
    }

    public override void Reset()
    {
        gameObject.SetActive(false);

        transform.position = startPos;
        transform.rotation = startRotation;

        currentVelocity = Vector3.zero;

        searchLeft = startSearchLeft;
        laserIsOn = false;

        base.Reset();
    }

    public override void StartCube()
    {
        base.StartCube();

        laserBeam.SetActive(false);
    }

    public override void LaserHit (Weapon laser)
    {
        laserBeamOutline.SetActive(false);
        base.LaserHit (laser);
    }

	public void  Shoot ()
	{
        if (gameObject.active && !IsFadingOut())
        {
            shootSound.Play();

            // Bullets travel along the cube's downward axis bent 20 percent toward the player;
            // facing straight down with the player directly to the right gives (0.2, -0.8), about
            // 14 degrees toward the player after normalizing.
            Vector3 dir = -transform.up;
            Vector3 playerDir = (Globals.player.transform.position - transform.position).normalized;

            dir = (dir * 0.8f + playerDir * 0.2f).normalized;

            GameObject go = Instantiate(bulletTemplate) as GameObject;
            go.transform.position = transform.position;
            go.GetComponent<BulletBossBullet>().InitializeBullet(dir);
            go.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;

            activeBullets.Add(go.GetComponent<BulletBossBullet>());
        }
	}

    void BulletRemoved(BulletBossBullet bullet)
    {
        activeBullets.Remove(bullet);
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

    void OnBeat()
    {
        if (!gameObject.active || IsFadingOut())
            return;

        if (IsDamaged())
        {
            Shoot();
        }
        else
        {
            // While undamaged the beam alternates on successive beats: one beat on, the next off.
            if (laserIsOn)
            {
                laserBeam.SetActive(false);
                laserIsOn = false;
            }
            else
            {
                PlayMakerFSM[] fsms = GetComponents<PlayMakerFSM>();
                foreach (var a in fsms)
                {
                    // Every PlayMakerFSM on this object receives the _LaserFired event each time
                    // the beam turns on.
                    a.Fsm.Event("_LaserFired");
                }

                laserBeam.SetActive(true);
                laserIsOn = true;
            }
        }
    }

    void UpdateMove()
    {
        Vector3 d = targetPos - transform.position;
        Vector3 reqVelocity = d.normalized * speed;

        Vector3 dv = reqVelocity - currentVelocity;
        float dvMag = dv.magnitude;

        float dvMagAccel = accel * Time.deltaTime;
        if (dvMagAccel > dvMag)
        {
            dvMagAccel = dvMag;
        }

        currentVelocity += dv.normalized * dvMagAccel;

        if (d.magnitude < 0.2f)
        {
            this.targetPos = startPos + new Vector3(Random.Range(-0.75f, 0.75f), Random.Range(-0.75f, 0.75f), 0);
        }

        transform.position += currentVelocity*Time.deltaTime;
    }

    void UpdateRotation()
    {
        Vector3 po = transform.position;

        if (searchLeft)
            po += new Vector3(-1, -1, 0);
        else
            po += new Vector3(1, -1, 0);

        // The offsets above make this (-1, -1, 0) or (1, -1, 0), so the maxWide clamp only changes
        // it when maxWide is below 1.
        Vector3 dirTarget = po - transform.position;

        if (dirTarget.x < -maxWide)
        {
            dirTarget.x = -maxWide;
        }
        else if (dirTarget.x > maxWide)
        {
            dirTarget.x = maxWide;
        }

        dirTarget.z = 0;
        dirTarget.Normalize();

        Vector3 dirTargetDelta = -transform.up - dirTarget;
        float dtdmagnitude = dirTargetDelta.magnitude;
        // The tiny addition keeps the division in the Slerp fraction finite when the facing
        // already equals the target.
        dtdmagnitude += 0.0000001f;

        // Coming within 0.01 of the target diagonal flips the sweep, so the facing swings back and
        // forth between left-down and right-down.
        if (dtdmagnitude < 0.01f)
        {
            this.searchLeft = !this.searchLeft;
        }

        float sinDelta = this.rotSpeed * Time.deltaTime;

        // Dividing the per-tick turn by the remaining distance makes each step cover about the
        // same angle; with rotSpeed 0.5 and a 0.02 s tick the step is 0.01, so at distance 1 the
        // facing moves 1 percent of the way, and Slerp clamps the fraction at 1 when close.
        Vector3 slerp = Vector3.Slerp(-transform.up, dirTarget, sinDelta / dtdmagnitude);

        // Adding 90 degrees to the vector's angle sets the z rotation so that -transform.up points
        // along slerp.
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, (Mathf.Atan2(slerp.y, slerp.x) + Mathf.PI / 2) * Mathf.Rad2Deg));
    }

    void FixedUpdate()
    {
        if (IsFadingOut() && laserBeamOutline.active)
            laserBeamOutline.SetActive(false);

        UpdateMove();
        UpdateRotation();
        base.FixedUpdate();
    }
}
