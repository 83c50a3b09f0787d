/*
 * Lights up white when a laser hits it, notifying switchHit subscribers first, then fades back to
 * its original colour over one second. The colour goes to its own renderer and every child
 * renderer each frame.
 */
using UnityEngine;

public class SwitchBlock : MonoBehaviour,IWeaponLaserReceiver
{
    public delegate void SwitchEvent();
    public SwitchEvent switchHit;
    Color startColor;
    Color onColor;
    float triggerTimer;

    public void LaserHit(Weapon laser)
    {
        if (switchHit != null) switchHit();
        TurnOn();
    }
	// Use this for initialization
	void Start ()
    {
        this.startColor = renderer.material.color;
        onColor = Color.white;
	}

    void SetColor(Color c)
    {
        renderer.material.color = c;

        // GetComponentsInChildren also returns this object's own renderer.
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            r.material.color = c;
        }

    }
    void TurnOn()
    {
        SetColor(onColor);
        triggerTimer = 1f;
    }

    void UpdateColor()
    {
        triggerTimer = Mathf.Max(0f, triggerTimer - Time.deltaTime);
        // triggerTimer falls from 1 to 0. A quarter second after a hit, the blend is 0.25 toward
        // the start colour.
        Color tempColor = Color.Lerp(this.onColor,this.startColor ,1f - triggerTimer);
        SetColor(tempColor);
    }
	
	// Update is called once per frame
	void Update ()
    {
        UpdateColor();
	}
}
