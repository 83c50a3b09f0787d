/*
 * Controls one bomb that slides to a target point while its guide lines fade in and its other
 * renderers darken, then bursts into four diagonal bullets when Explode is called. Bullets are
 * clones of a child template that Awake hides, parented under bulletsParent, and tracked so a
 * player respawn before the burst removes them along with the bomb. An instance marked isTemplate
 * ignores respawns, so it stays available to be cloned.
 */
using UnityEngine;
using System.Collections.Generic;

public class TunnelBulletBomb : MonoBehaviour 
{
    public float speed = 1.0F;
    public Transform bulletsParent;
    public GameObject bulletTemplate;
    public List<Renderer> lines;
    public bool isTemplate;
    
    private float timer = 0;
    private List<BulletBossBullet> bullets = new List<BulletBossBullet>();
    private Vector3 target;
    private Vector3 direction;
	
	void Awake ()
	{
        // Hides the bullet template at once, so only the clones that Explode launches are ever
        // shown.
        bulletTemplate.SetActive(false);
        foreach (Renderer line in lines)
        {
            // Lines start fully transparent and FixedUpdate fades them in.
            Color lineColor = line.material.color;
            lineColor.a = 0;
            line.material.color = lineColor;
        }
	}
	
	void Start ()
	{
        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        player.Respawned += Respawned;
	}

    void Respawned()
    {
        if (isTemplate) return;

        List<BulletBossBullet> tempList = new List<BulletBossBullet>();
        foreach( BulletBossBullet bullet in bullets ) tempList.Add(bullet);

        foreach (BulletBossBullet bullet in tempList)
            Destroy(bullet.gameObject);

        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        // Unsubscribing before the Destroy stops the player's event from calling into a destroyed
        // bomb.
        player.Respawned -= Respawned;
        Destroy(gameObject);
    }

    public void InitializeBomb(Vector3 spawnPos, Vector3 target, float flySign)
    {
        transform.position = spawnPos;
        this.target = target;
        direction = Vector3.up * flySign;
    }

    public void Explode()
    {
        GameObject bullet;
        // Each direction is a normalized diagonal, so all four have unit length.
        bullet = Instantiate(bulletTemplate) as GameObject;
        bullet.transform.parent = bulletsParent;
        bullet.transform.position = transform.position;
        bullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(-1,-1,0).normalized);
        bullets.Add( bullet.GetComponent<BulletBossBullet>() );

        bullet = Instantiate(bulletTemplate) as GameObject;
        bullet.transform.parent = bulletsParent;
        bullet.transform.position = transform.position;
        bullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(1,-1,0).normalized);
        bullets.Add( bullet.GetComponent<BulletBossBullet>() );

        bullet = Instantiate(bulletTemplate) as GameObject;
        bullet.transform.parent = bulletsParent;
        bullet.transform.position = transform.position;
        bullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(-1,1,0).normalized);
        bullets.Add( bullet.GetComponent<BulletBossBullet>() );

        bullet = Instantiate(bulletTemplate) as GameObject;
        bullet.transform.parent = bulletsParent;
        bullet.transform.position = transform.position;
        bullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(1,1,0).normalized);
        bullets.Add( bullet.GetComponent<BulletBossBullet>() );

        // Clones of the inactive template start inactive, so all four are turned on together once
        // they are set up.
        foreach (BulletBossBullet b in bullets)
            b.gameObject.SetActive(true);

        // The bullets are parented to bulletsParent rather than the bomb, so they survive this
        // Destroy.
        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        player.Respawned -= Respawned;
        Destroy(gameObject);
    }

	void FixedUpdate ()
	{
        // Moves at most speed * deltaTime per step and stops exactly on the target.
        Vector3 newPos = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        rigidbody.MovePosition( newPos );

        timer += Time.deltaTime;
        foreach (Renderer line in lines)
        {
            // timer is used directly as the lerp parameter, so the lines reach alpha 0.15 after 1
            // s; at 0.5 s the alpha is 0.075.
            float alphaValue = Mathf.Lerp(0, 0.15F, timer);
            Color lineColor = line.material.color;
            lineColor.a = alphaValue;
            line.material.color = lineColor;
        }

        // Every renderer except the lines, including the bomb's own, goes from white to black over
        // that same first second.
        foreach (Renderer child in GetComponentsInChildren<Renderer>())
        {
            if (!lines.Contains(child))
            {
                child.material.color = Color.Lerp(Color.white, Color.black, timer);
            }
        }
	}
}
