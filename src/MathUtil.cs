/*
 * Finds the nearest raycast hit. The generic version accepts a trigger collider only if it carries
 * a component of type T, while the plain version skips triggers entirely. Both return a
 * default-constructed RaycastHit when the array is empty or nothing qualifies.
 */
using UnityEngine;

public abstract class MathUtil : MonoBehaviour {

	public static RaycastHit GetClosestHit<T>(RaycastHit[] hits){
		RaycastHit closestHit = new RaycastHit();
		float closestDist = float.MaxValue;
		for (int i = 0; i < hits.Length; i++) {
			RaycastHit hit = hits[i];
			bool isValidHit = false;
			if(hit.collider.isTrigger){
				foreach(var c in hit.collider.GetComponents<Component>()){
					if(c is T)
						isValidHit = true;
				}
			}
			else
				isValidHit = true;
			// Strict less-than keeps the first of equally distant hits.
			if(isValidHit && hit.distance < closestDist){
				closestHit = hit;
				closestDist = hit.distance;
			}
		}
		return closestHit;
	}

	public static RaycastHit GetClosestHit(RaycastHit[] hits){
		RaycastHit closestHit = new RaycastHit();
		float closestDist = float.MaxValue;
		for (int i = 0; i < hits.Length; i++) {
			RaycastHit hit = hits[i];
			bool isValidHit = true;
			if(hit.collider.isTrigger){
				isValidHit = false;
			}
			if(isValidHit && hit.distance < closestDist){
				closestHit = hit;
				closestDist = hit.distance;
			}
		}
		return closestHit;
	}

}
