/*
 * Keeps one scene's fog and ambient light values and copies them into Unity's global
 * RenderSettings. On its first run it reads the current global values into its fields instead of
 * writing them. Later runs write back only the values that differ. Awake runs it once, and Update
 * repeats it only outside play mode, so edits made in the editor show at once.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Rendering/Scene Render Settings")]
public class SceneRenderSettings : MonoBehaviour
{
    public bool fog;
    public Color fogColor;
    public float fogDensity;
    public Color ambientLight;
    [HideInInspector] public bool firstTime = true;

    void OverwriteRenderSettings()
    {
        // Adopting the global values first means adding the component changes nothing visible
        // until a field is edited.
        if (firstTime)
        {
            fog = RenderSettings.fog;
            fogColor = RenderSettings.fogColor;
            fogDensity = RenderSettings.fogDensity;
            ambientLight = RenderSettings.ambientLight;
            firstTime = false;
        }
        else
        {
            if (RenderSettings.fog != fog)
            {
                RenderSettings.fog = fog;
            }
            if (RenderSettings.fogColor != fogColor)
            {
                RenderSettings.fogColor = fogColor;
            }
            if (RenderSettings.fogDensity != fogDensity)
            {
                RenderSettings.fogDensity = fogDensity;
            }
            if (RenderSettings.ambientLight != ambientLight)
            {
                RenderSettings.ambientLight = ambientLight;
            }
        }
    }

    void Awake()
    {
        OverwriteRenderSettings();
    }

    void Update()
    {
        // In play mode only the Awake call writes the settings.
        if (!Application.isPlaying)
        {
            OverwriteRenderSettings();
        }
    }
}
