/*
 * Pools boss bullets taken from this object's children and bombs taken from the children of
 * bulletBombsParent, handing them out in round-robin order.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletCollection : MonoBehaviour 
{ List<BulletBossBullet> bullets = new List<BulletBossBullet>();
    List<BulletBomb> bulletBombs = new List<BulletBomb>();
    public Transform bulletBombsParent;
    int index;
    int bombIndex;

	// Use this for initialization
	void Start () 
    {
        for (int i = 0; i < transform.GetChildCount(); i++)
        {
            bullets.Add(transform.GetChild(i).GetComponent<BulletBossBullet>());
        }

        for (int i = 0; i < bulletBombsParent.GetChildCount(); i++)
        {
            bulletBombs.Add(bulletBombsParent.GetChild(i).GetComponent<BulletBomb>());
        }
	}

    /// <summary>
    /// Searches forward from the last handed-out slot, wrapping to 0, and needs at least one
    /// bullet; if more than Count slots are checked and all are active, it returns slot 0 while
    /// that bullet is still active. With three bullets and index 2, it checks slots 0, 1, 2, then 0
    /// again before falling back.
    /// </summary>
    public BulletBossBullet GetNextInactiveBullet()
    {
        int i = 0;
        while (true)
        {
            ++i;

            ++index;
            if (index == bullets.Count)
            {
                index = 0;
            }

            if (!bullets[index].IsBulletActive())
            {
                return bullets[index];
            }
            else if (i > bullets.Count)
            {
                return bullets[0];
            }
        }
    }


    public BulletBomb GetNextInactiveBomb()
    {
        int i = 0;

        while (true)
        {
            ++i;

            ++bombIndex;
            if (bombIndex == bulletBombs.Count)
            {
                bombIndex = 0;
            }

            if (!bulletBombs[bombIndex].IsBulletActive())
            {
                return bulletBombs[bombIndex];
            }
            else if (i > bulletBombs.Count)
            {
                return bulletBombs[0];
            }
        }
    }

	// Update is called once per frame
	void Update () 
    {
	}
}
