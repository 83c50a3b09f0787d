/*
 * Moves a bomb that speeds up and darkens while active and, when Explode is called, scatters six
 * pooled bullets that are handed to the owning BossCube4. InitializeBomb arms it with a direction
 * and owner; DestroyBullet disarms it and returns it to the position recorded in Start, so a
 * pooled bomb restarts from the same spot.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletBomb : MonoBehaviour 
{
    List<BulletBossBullet> bullets = new List<BulletBossBullet>();
    public float speed = 1;
    public BulletCollection bulletCollection;

    float timer;
    Vector3 direction;
    Vector3 startPos;
    BossCube4 owner;
    bool isActive;

	void Start () 
    {
        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        startPos = transform.position;
	}

    public void InitializeBomb(Vector3 direction, BossCube4 owner)
    {
        this.direction = direction;
        this.owner = owner;

        isActive = true;
    }

    public bool IsBulletActive()
    {
        return isActive;
    }

    public void DestroyBullet()
    {
        isActive = false;

        transform.position = startPos;
        timer = 0;
    }

    public void Explode()
    { 
        // The six bullets go down-left, down, down-right, up-left, up and up-right; each is
        // registered with owner through AddBullet, so InitializeBomb must have set owner first.
        GameObject go = bulletCollection.GetNextInactiveBullet().gameObject;
        go.transform.position = transform.position;
        go.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(-1, -1, 0).normalized);
        owner.AddBullet(go.GetComponent<BulletBossBullet>());

        go = bulletCollection.GetNextInactiveBullet().gameObject;
        go.transform.position = transform.position;
        go.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(0, -1, 0).normalized);
        owner.AddBullet(go.GetComponent<BulletBossBullet>());


        go = bulletCollection.GetNextInactiveBullet().gameObject;
        go.transform.position = transform.position;
        go.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(1, -1, 0).normalized);
        owner.AddBullet(go.GetComponent<BulletBossBullet>());


        go = bulletCollection.GetNextInactiveBullet().gameObject;
        go.transform.position = transform.position;
        go.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(-1, 1, 0).normalized);
        owner.AddBullet(go.GetComponent<BulletBossBullet>());


        go = bulletCollection.GetNextInactiveBullet().gameObject;
        go.transform.position = transform.position;
        go.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(0, 1, 0).normalized);
        owner.AddBullet(go.GetComponent<BulletBossBullet>());


        go = bulletCollection.GetNextInactiveBullet().gameObject;
        go.transform.position = transform.position;
        go.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(1, 1, 0).normalized);
        owner.AddBullet(go.GetComponent<BulletBossBullet>());
    }

    void FixedUpdate () 
    {
        if (!isActive)
            return;

        // timer grows by 0.85 per second, so it reaches 1 after about 1.18 seconds.
        timer += Time.deltaTime*0.85f;

        // Lerp clamps timer at 1, so speed ramps linearly from zero to full over that time and
        // then holds; the child renderers fade from white to black on the same curve.
        float fSpeed = Mathf.Lerp(0, speed, timer);
        rigidbody.MovePosition(transform.position + direction * fSpeed * Time.deltaTime);

        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (var a in renderers)
        {
            a.material.color = Color.Lerp(Color.white, Color.black, timer);
        }
	}
}
