using UnityEngine;

/// <summary>
/// Contains end boss scripts.
/// </summary>
public abstract class EndBoss : MonoBehaviour, IWeaponLaserReceiver {
    public GameObject NextBoss;    
    protected float timer = 0.0f;
    
    // Use this for initialization
    void Start() {
    
    }
    
    /// <summary>
    /// A hit enables the next boss in the chain, if one is set, then hides this one.
    /// </summary>
    public virtual void LaserHit(Weapon laser) {
        
        if (NextBoss) {
            NextBoss.SetActive(true);
        }
        gameObject.SetActive(false);
    }
    
    // Update is called once per frame
    protected virtual void Update() {
        timer += Time.deltaTime;
        // Lerp clamps timer to 0..1, so the colour fades from black to white over the first second
        // and then stays white.
        Color c = Color.Lerp(Color.black, Color.white, timer);
        renderer.material.color = c; 
    }
}

public class EndBossInitial : EndBoss {
    // Use this for initialization
    void Start() {
        
    }
    
    public override void LaserHit(Weapon laser) {
        base.LaserHit(laser);
    }
    
    // Update is called once per frame
    protected override void Update() {
        base.Update();
    }
}

public class EndBossLaser : EndBoss {
    // Use this for initialization  
    
    void Start() {
    
        // Starts hidden so it only appears when an earlier boss enables it through NextBoss.
        gameObject.SetActive(false);

    }
    public override void LaserHit(Weapon laser) {
        base.LaserHit(laser);
    }
    
    // Update is called once per frame
    protected override void Update() {
        base.Update();
    }
}
