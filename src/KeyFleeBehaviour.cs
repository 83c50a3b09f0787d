/*
 * Makes a key run along a path. Its idle target starts at the first node and waits until the
 * player is within startDistance, then moves from node to node at 7 units per second. Arriving at
 * the node after one listed in pauseNodes puts it back to waiting. After the last node it stays in
 * an empty end state.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyFleeBehaviour : MonoBehaviour
{
  public Key key;
  public GameObject keyTarget;
  public List<Transform> path;
  public List<Transform> pauseNodes;
  public float startDistance;

  delegate void MyState();
  MyState myState;
  int pathIndex;
  void Start()
  {
    keyTarget.transform.position = path[0].position;
    key.idleTarget = keyTarget;
    myState = IdleState;
  }
  void IdleState()
  {
    Vector3 delta = Globals.player.transform.position - keyTarget.transform.position;
    float sqrDist = delta.sqrMagnitude;

    if (sqrDist <= startDistance * startDistance)
    {
      myState = FleeState;
    }
  }
  void FleeState()
  {
    Vector3 delta = path[pathIndex].position - keyTarget.transform.position;
    float sqrDist = delta.sqrMagnitude;

    float speed = 7;
    keyTarget.transform.position = Vector3.MoveTowards(keyTarget.transform.position, path[pathIndex].position, speed * Time.deltaTime);

    // A node counts as reached within 0.05 units, compared as squared distances.
    if (sqrDist <= 0.05f * 0.05f)
    {
      pathIndex++;

      if (pathIndex >= path.Count)
      {
        myState = ReachedEndTargetState;
      }
      else
      {
        // The node just reached is the previous index, because pathIndex has already advanced.
        if (pauseNodes.Contains(path[pathIndex - 1]))
        {
          myState = IdleState;
        }
      }
    }
  }
  void ReachedEndTargetState()
  {
  }
  void FixedUpdate()
  {
    if (myState != null)
    {
      myState();
    }
  }
}
