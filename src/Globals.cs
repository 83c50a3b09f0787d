/*
 * Static registry of shared scene objects and settings, filled in by other components; the beat
 * master sets beatMaster in its own Awake. The camera is found lazily and cached.
 * UpdateFILEDEMOReset returns to the menu scene after Reset is held for 2 seconds. It does the
 * same after 120 seconds without input, unless the menu is already loaded.
 */
using UnityEngine;

public class Globals : MonoBehaviour {
	public const bool FileDemo = false;

	public static GameObject player;
	public static GlobalBeatMaster beatMaster;
	public static ScreenColor screenColor;
	public GameObject musicLayersNode;

	public static Death death;

	private static Camera gameCamera;
	public static Camera Camera {
		get {
			// Unity's null comparison is also true for a destroyed camera, so the lookup runs
			// again after a scene change.
			if(gameCamera == null){
				gameCamera = Util.GetCamera();
			}
			return gameCamera;
		}
	}

	public static LevelsManager levelsManager;

	public static float musicTimeSinceLevelLoad;

	private static Globals instance;
	public static Globals Instance(){
		return instance;
	}

	public static ColorChangeSystem colorChangeSystem;

	public static ColorChangeKillersSystem killerColorChangeSystem;


	void Awake()
	{
		instance = this;
	}

	float resetDemoTimer;
	float idleResetTimer;
	void UpdateFILEDEMOReset(){
		if(Input.GetButton("Reset")){
			resetDemoTimer += Time.deltaTime;
			if(resetDemoTimer>=2){
				Application.LoadLevel("Level_Menu");
			}
		}
		else
		{
			resetDemoTimer = 0;
		}
		
		if(Input.anyKey || PlayerInput.GetHorizontalStick() > 0 || PlayerInput.GetVerticalStick() > 0)
		{
			idleResetTimer = 0;
		}
		else
		{
			idleResetTimer += Time.deltaTime;
			if(idleResetTimer > 120){
				// On the menu itself the idle timer restarts instead of reloading.
				if(Application.loadedLevelName != "Level_Menu")
					Application.LoadLevel("Level_Menu");
				else
					idleResetTimer = 0;
			}
		}
	}

	// Update is called once per frame
	void Update () {
	}




}
