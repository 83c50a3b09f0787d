/*
 * Each beat moves the key target to the next transform in the list and wraps to the first after
 * the last.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyBeatMoveTarget : MonoBehaviour {

  public Transform keyTarget;
  public List<Transform> targets;

  int targetIndex;

  void Start()
  {
    GetComponent<BeatListener>().onBeat += OnBeatListener;
  }
  void OnBeatListener()
  {
    targetIndex++;

    if (targetIndex >= targets.Count)
    {
      targetIndex = 0;
    }

    keyTarget.position = targets[targetIndex].position;
  }
  void Update()
  {
    
  }
}
