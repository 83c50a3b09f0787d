/*
 * Gathers every Key component under this object at start, pushes this object's move and minimum
 * idle speeds into each one, and places each key's idle target where that key sits.
 */
using UnityEngine;

public class AllKeysTargetController : MonoBehaviour {

  public float moveSpeed = 3f;
  public float minimumSpeed = 0.5f;

  int index;
  System.Collections.Generic.List<Key> keys = new System.Collections.Generic.List<Key>(2);
  void Start()
  {

    Key[] ks = gameObject.GetComponentsInChildren<Key>();

    foreach (var k in ks)
    {
      keys.Add(k);

      k.overridedMoveSpeed = moveSpeed;
      k.overridedMinimumIdleSpeed = minimumSpeed;
      k.idleTarget.transform.position = k.transform.position;
    }
  }
  void Update()
  {
  }
}
