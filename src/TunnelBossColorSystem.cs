/*
 * Recolours the tunnel boss backdrop and floor as the fight advances. Attack events from the
 * sequence and the evil block start blends toward schemes 1, 2 and 3 and commit progression, and
 * each frame one shared floor material gets the previous and current scheme colours plus a slide
 * offset. While a change is active, the colour sphere's materials are lerped from the previous
 * scheme to the new one over 0.5 s, and after a death the sphere is restored to the committed
 * scheme. Once progression passes 1 and the player stands near the tunnel top, the player turns
 * white and level 2 completion is recorded once.
 */
using UnityEngine;
using System.Collections.Generic;

public class TunnelBossColorSystem : MonoBehaviour
{
	
	public ColorSphere colorSphere;
	
	public List<Transform> colorSchemes;
	
	public List<Material> playgroundMaterials;
	
	public TunnelBossSequence tunnelBossSequence;
	
	public TunnelBossEvilBlock evilBlock;
	
	public List<GameObject> AreasWithBossPlayground;
	
	public Material bossPlaygroundMaterial;
	
	public Transform tunnelTopPos;
	
	List<Renderer> bossPlaygroundRenderers = new List<Renderer>();
	
	List<List<ColorChange>> colorLists = new List<List<ColorChange>>();
	
	Material bossPlaygroundMaterialInstance;
	
	List<Color> playgroundColors = new List<Color>();
	
	int progression = 0;
	bool colorsStuck = true;
	
	bool resetColors = false;
	
	float resetColorsTimer = 0f;
	
	float colorChangeTimer;
	int colorIndex = 0;
	
	bool colorChangeActive = false;
	
	bool playerColorChanged = false;
	
	// Use this for initialization
	void Start ()
	{
		tunnelBossSequence.attack += OnAttack;
		evilBlock.attack += OnEvilBlockAttack;
		Globals.player.GetComponent<MyCharacterController>().Killed += Killed;
		
		for(int i = 0; i < playgroundMaterials.Count; i++)
		{
			playgroundColors.Add( playgroundMaterials[i].color );
		}
		
		for (int i = 0; i < colorSchemes.Count; i++)
		{
			colorLists.Add(new List<ColorChange>());
			foreach (var c in colorSchemes[i].GetComponentsInChildren<ColorChange>())
			{
				colorLists[i].Add(c);
			}
		}
		
		// The sphere's starting colours come from scheme 0, matched by material name.
		foreach (var c in colorSchemes[0].GetComponentsInChildren<ColorChange>())
		{
			foreach (var js in colorSphere.GetComponentsInChildren<ColorChange>())
			{
				if (c.sharedMaterial.name == js.sharedMaterial.name)
				{
					js.targetColorMaterial.SetColor("_Color", c.targetColorMaterial.GetColor("_Color"));
				}
			}
		}
		
		// One copy of the floor material is shared by all matching renderers, so setting it once
		// per frame recolours every area together.
		bossPlaygroundMaterialInstance = new Material(bossPlaygroundMaterial);
	
		Globals.colorChangeSystem.AddDeathUpdateMaterial(bossPlaygroundMaterialInstance);
		
		foreach (var areaBoss in AreasWithBossPlayground)
		{
			foreach (var r in areaBoss.GetComponentsInChildren<Renderer>())
			{
				if (r.sharedMaterial == null || r.sharedMaterial.shader == null)
				{
					continue;
				}
				
				// Renderers are matched by shader, not by material, and swapped onto the shared
				// copy.
				if (r.sharedMaterial.shader == bossPlaygroundMaterial.shader)
				{
						r.sharedMaterial = bossPlaygroundMaterialInstance;
						bossPlaygroundRenderers.Add(r);
				}
			}
		}
		
	}
	
	void Killed()
	{
		// Stops any blend and schedules a colour reset half a second later.
		resetColors = true;
		resetColorsTimer = 0.5f;
		colorChangeActive = false;
	}
	
	void UpdateResetColors()
	{
		if (resetColors)
		{
			resetColorsTimer -= Time.deltaTime;
			if (resetColorsTimer <= 0f)
			{
				// If a blend had started without progression being committed, the timer is zeroed
				// so the floor slide begins again.
				if (colorsStuck == false)
				{
					colorChangeTimer = 0f;
				}
				resetColors = false;
				// The sphere goes back to the committed scheme only when the blended scheme
				// differs from it.
				if (colorIndex != progression)
				{
					ResetColors();
				}
			}
		}
	}
	
	void ResetColors()
	{
		foreach (var c in colorSchemes[progression].GetComponentsInChildren<ColorChange>())
		{
			foreach (var js in colorSphere.GetComponentsInChildren<ColorChange>())
			{
				if (c.sharedMaterial.name == js.sharedMaterial.name)
				{
					js.targetColorMaterial.color = c.targetColorMaterial.color;
				}
			}
		}
	}
	
	void OnAttack (int attackIndex)
	{
		// Attack 4 starts scheme 1 while colours are uncommitted, and attack 5 then commits
		// progression 1.
		if (attackIndex == 4)
		{
			StartColorChange(1);
			colorsStuck = false;
		}
		
		if (attackIndex == 5 && progression == 0)
		{
			progression = 1;
			colorsStuck = true;
		}
		
		if (attackIndex == 10)
		{
			StartColorChange(2);
			colorsStuck = false;
		}
	}
	
	void OnEvilBlockAttack(int attackIndex)
	{
		// The first evil block attack at progression 1 commits progression 2, and attack 10 starts
		// scheme 3.
		if (progression == 1)
		{
			progression = 2;
			colorsStuck = true;
		}
		
		if (attackIndex == 10)
		{
			StartColorChange(3);
			colorsStuck = false;
		}
	}
	
	void StartColorChange(int schemeIndex)
	{
		colorChangeActive = true;
		colorChangeTimer = 0f;
		colorIndex = schemeIndex;
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdatePlaygroundColors();
		
		if (colorChangeActive)
		{
			colorChangeTimer += Time.deltaTime;
			UpdateBackgroundColors();
		}
		
		// Requires progression 2, the player on the ground and within 1 unit of the tunnel top;
		// playerColorChanged keeps this to a single time.
		if (progression > 1 && !playerColorChanged)
		{
			if (Globals.player.GetComponent<MyCharacterController>().IsOnGround())
			{
				if (Globals.player.transform.position.y >= tunnelTopPos.position.y - 1f)
				{
					Globals.player.GetComponent<MyCharacterController>().visualPlayer.SetColor(Color.white, 1f);
					ProgressAndAchivements.Level2Completed();
					playerColorChanged = true;
				}
			}
		}
		
		UpdateResetColors();
	}
	
	void UpdatePlaygroundColors()
	{
		float t = Mathf.InverseLerp(0f, 0.5f, colorChangeTimer);
		
		// Previous scheme colour, clamped to index 0, and current scheme colour; at colorIndex 1
		// these are playgroundMaterials 0 and 1.
		bossPlaygroundMaterialInstance.SetColor("_Color", playgroundColors[Mathf.Max(0, colorIndex - 1)]);
		bossPlaygroundMaterialInstance.SetColor("_Color2", playgroundColors[colorIndex]);
		bossPlaygroundMaterialInstance.SetFloat("_Top", Globals.player.transform.position.y - 12f);
		// Slide goes from 0 to -24 over the 0.5 s blend, and _Top follows 12 units below the
		// player.
		bossPlaygroundMaterialInstance.SetFloat("_Slide", -t * 24f);
	}
	
	void UpdateBackgroundColors()
	{
		float t = Mathf.InverseLerp(0f, 0.5f, colorChangeTimer);
		
		// Requires colorIndex of at least 1, which StartColorChange provides since it is only
		// called with 1 to 3.
		for (int i = 0; i < colorLists[colorIndex].Count; i++)
		{
			var c = colorLists[colorIndex][i];
			
			Color targetC = c.targetColorMaterial.color;
			// White is the starting colour when the previous scheme has no material of the same
			// name.
			Color prevC = Color.white;
			for (int j = 0; j < colorLists[colorIndex - 1].Count; j++)
			{
				var cj = colorLists[colorIndex - 1][j];
				
				if (c.sharedMaterial.name == cj.sharedMaterial.name)
				{
					prevC = cj.targetColorMaterial.color;
				}
			}
		
			for (int j = 0; j < colorSphere.GetColorChanges().Count; j++)
			{
				var cj = colorSphere.GetColorChanges()[j];
				
				if (c.sharedMaterial.name == cj.sharedMaterial.name)
				{
					// The lerp factor stops at 1, so after 0.5 s the final colour is rewritten
					// each frame until the blend is stopped.
					cj.targetColorMaterial.color = Color.Lerp(prevC, targetC, t);
				}
			}
		}
	}
	
}
