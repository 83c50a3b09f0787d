using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives killers with a material of their own (a BossCube's copy) the sphere values that the
/// colour system puts on the level's killer material; their colours stay their own.
/// </summary>
public class ColorChangeKillersSystem : MonoBehaviour {
	public Material killerMaterial;

	List<Material> uniqueMaterials = new List<Material>();

	void Awake() {
		Globals.killerColorChangeSystem = this;
	}

	public void AddUniqueMaterial(Material m) {
		uniqueMaterials.Add(m);
	}

	void LateUpdate() {
		if (!killerMaterial) {
			return;
		}
		foreach (Material m in uniqueMaterials) {
			m.SetVector("_Center", killerMaterial.GetVector("_Center"));
			m.SetFloat("_Radius", killerMaterial.GetFloat("_Radius"));
			m.SetColor("_Color2", killerMaterial.GetColor("_Color2"));
		}
	}
}
