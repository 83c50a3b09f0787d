using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Colours the level from its active colour spheres. Each frame the level materials of an active
/// sphere's ColorChanges get the sphere's centre, radius and target colour (_Center, _Radius,
/// _Color2); removing a sphere leaves its target colours on the level for good and makes it the
/// previous sphere.
/// </summary>
public class ColorChangeSystem : MonoBehaviour {
	/// <summary>
	/// The level's block material; its colour is the block colour until a sphere recolours it.
	/// </summary>
	public Material blockMaterial;

	List<ColorSphere> activeColorSpheres = new List<ColorSphere>();
	ColorSphere previousColorSphere;
	Color currentBlockColor = Color.white;
	List<Material> deathUpdateMaterials = new List<Material>();

	void Awake() {
		Globals.colorChangeSystem = this;
		if (blockMaterial) {
			currentBlockColor = blockMaterial.color;
		}
	}

	public void AddActiveColorSphere(ColorSphere sphere) {
		if (!activeColorSpheres.Contains(sphere)) {
			activeColorSpheres.Add(sphere);
		}
		UpdateSphere(sphere);
	}

	public void RemoveActiveColorSphere(ColorSphere sphere) {
		activeColorSpheres.Remove(sphere);
		foreach (ColorChange change in Changes(sphere)) {
			change.sharedMaterial.color = change.targetColorMaterial.color;
			change.sharedMaterial.SetFloat("_Radius", 0);
			if (change.sharedMaterial == blockMaterial) {
				currentBlockColor = change.targetColorMaterial.color;
			}
		}
		previousColorSphere = sphere;
	}

	public ColorSphere GetPreviousColorSphere() {
		return previousColorSphere;
	}

	/// <summary>
	/// The colour blocks have now: the target colour the last removed sphere left, else the block
	/// material's own.
	/// </summary>
	public Color GetCurrentBlockColor() {
		return currentBlockColor;
	}

	public void AddDeathUpdateMaterial(Material m) {
		deathUpdateMaterials.Add(m);
	}

	/// <summary>
	/// Sets _Death on the registered materials to the death value (0 to 100); their colours stay
	/// their owners'.
	/// </summary>
	public void UpdateDeathValue(float value) {
		foreach (Material m in deathUpdateMaterials) {
			m.SetFloat("_Death", value);
		}
	}

	void Update() {
		foreach (ColorSphere sphere in activeColorSpheres.ToArray()) {
			if (sphere) {
				UpdateSphere(sphere);
			}
		}
	}

	void UpdateSphere(ColorSphere sphere) {
		foreach (ColorChange change in Changes(sphere)) {
			change.sharedMaterial.SetVector("_Center", sphere.transform.position);
			change.sharedMaterial.SetFloat("_Radius", sphere.GetCurrentRadius());
			change.sharedMaterial.SetColor("_Color2", change.targetColorMaterial.color);
		}
	}

	/// <summary>
	/// The sphere's ColorChanges; a sphere that has not started yet is searched directly.
	/// </summary>
	static List<ColorChange> Changes(ColorSphere sphere) {
		List<ColorChange> changes = sphere.GetColorChanges();
		if (changes.Count == 0) {
			changes = new List<ColorChange>(sphere.GetComponentsInChildren<ColorChange>());
		}
		return changes;
	}
}
