/*
 * Base for boss graphics that switches all direct children on or off together; subclasses call
 * Enable to show them and raise enabled, and Finish to raise transformFinished and then hide them.
 */
using UnityEngine;

public abstract class BossGfx : MonoBehaviour
{
    public delegate void BossGfxEvent();
    public event BossGfxEvent enabled;
    public event BossGfxEvent transformFinished;

    protected void Finish()
    {
        if (transformFinished !=null)
        {
            transformFinished();
        }

        EnableGfx(false);
    }

    protected void Enable()
    {
        EnableGfx(true);

        if (enabled != null)
        {
            enabled();
        }
    }

    public void EnableGfx(bool b)
    {
        for (int i = 0; i < gameObject.transform.GetChildCount(); i++)
        {
            transform.GetChild(i).gameObject.SetActive(b);
        }
    }
}
