/*
 * Collects, at start, every renderer under the scene object named "Levels" that shares the exact
 * material of blockColorToChange. Until Expand is called, Update pulses the x and y scale of
 * scalePivot around a start scale with a sine of time. After Expand, the pivot follows expandCurve
 * until the curve's last key; then the collected renderers take the half circle's color, the half
 * circle is hidden, the pivot is set to 2000 by 2000, and Update stops doing anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeatLayerColorSphere : MonoBehaviour 
{
    public GameObject scalePivot;
    public GameObject halfCirlce;

    public AnimationCurve expandCurve;

    public GameObject blockColorToChange;

    private bool isExpanding = false;
    private bool expandCompleted = false;
    private float expandTimer = 0.0f;
    private Vector3 startScale;

    private List<Renderer> renderers = new List<Renderer>();
    
	// Use this for initialization
	void Start () 
    {
        startScale = transform.localScale;

        var r = gameObject.GetComponentsInChildren<Renderer>();

        GameObject levelsGo = GameObject.Find("Levels");

        Renderer[] levelRenderers = levelsGo.GetComponentsInChildren<Renderer>();

        foreach (var rend in levelRenderers)
        {
            // Shared materials are compared as references, so only renderers using that same
            // material asset are picked up, not ones using a look-alike copy.
            if (rend.sharedMaterial == blockColorToChange.renderer.sharedMaterial)
            {
                renderers.Add(rend);
            }								
        }
	}
	
    public void Expand()
    {
        isExpanding = true;

        // The expansion adds the curve to the pivot's current pulsing width, so a curve starting
        // at zero does not make the first expanded frame jump back to the rest width.
        startScale.x = scalePivot.transform.localScale.x;
    }

	// Update is called once per frame
	void Update () 
    {
        if (expandCompleted)
            return;

        if (!isExpanding)
        {
            Vector3 s = startScale;
            s.x += Mathf.Sin(Time.time) * 0.5f;
            s.y += Mathf.Sin(Time.time) * 0.5f;
            scalePivot.transform.localScale = s;
        }
        else 
    	{
            expandTimer += Time.deltaTime;
    
            float sx = startScale.x + expandCurve.Evaluate(expandTimer);

            Vector3 s = scalePivot.transform.localScale;
            s.x = sx;
            s.y = sx;
            scalePivot.transform.localScale = s;

            // The last key's time is the curve's length; for example, keys ending at 1.5 finish on
            // the first frame the timer reaches 1.5 s.
            if (expandTimer >= expandCurve.keys[expandCurve.keys.Length - 1].time)
            {
                isExpanding = false;
                expandCompleted = true;

                foreach (var rend in renderers)
                {
                    rend.material.color = halfCirlce.renderer.material.color;
                }

                halfCirlce.active = false;
                scalePivot.transform.localScale = new Vector3(2000.0f, 2000.0f, s.z);
            }
        }
    }
}
