/*
 * Empty MonoBehaviour base that gives the laser weapons one shared type.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
}
