/*
 * Supplies a Vector3 ground velocity through a single parameterless getter method.
 */
using UnityEngine;

public interface IGroundVelocity
{
	Vector3 GetGroundVelocity();
}
