/*
 * Drives a background cube through timed rotation states. Each setter stores delay, duration and
 * amount, points myState at a state method and zeroes stateTimer. Update then advances that timer
 * and calls the state every frame. Update does nothing until SetSpawnCubesState has set isSpawned.
 * The spawn state grows the cube from zero scale while spinning it, and the initial and final
 * rotation states spin it about local z, optionally shaped by rotationCurve. Update also pushes
 * the cube along local z in step with its world scale, and it hides the cube once that scale
 * passes 50.
 */
using UnityEngine;

public class BossRotaterBGCube : MonoBehaviour {
    
    public AnimationCurve rotationCurve;
    public AnimationCurve theEndFadeInCurve;

    private delegate void MyState();
    private MyState myState = null;

    public delegate void rotationJumpEvent(Quaternion q);
    public event rotationJumpEvent preRotJump; 

    private float stateTimer = 0.0f;
    private float delay = 0.0f;
    private float rotationAmount = 0.0f;
    private float rotationTime = 0.0f;
    private float targetScale = 0.0f;
    private bool isSpawned = false;
    private bool useAnimationCurve = false; 
    private float finalRotationStartRot = 0.0f;
    private bool finalRotationActive = false;
    private bool endRotationStarted = false;

    void Start() {
        
    }
    
    public void SetSpawnCubesState(float delay,
                                   float rotationTime,
                                   float rotationAmount,
                                   float targetScale,
                                   Color c,
                                   Color killC) {
        this.delay = delay;
        this.rotationTime = rotationTime;
        this.rotationAmount = rotationAmount;
        this.targetScale = targetScale;
        myState = SpawnCubesState; 
        stateTimer = 0.0f;

        transform.rotation = Quaternion.identity; 
        renderer.material.color = c;
        renderer.material.SetColor("_DeathColor", killC);
        rotationAmount = 180.0f; 
        isSpawned = true; 
    }

    

    private void SpawnCubesState() {
        if (stateTimer <= delay) {
            return;
        }

        // frac runs from 0 to 1 over rotationTime after the delay; e.g. delay 1, rotationTime 2
        // and stateTimer 2 give 0.5, which the curve then reshapes, so the spin and the growth
        // stay in step.
        float frac = Mathf.InverseLerp(delay, delay + rotationTime, stateTimer);
        frac = rotationCurve.Evaluate(frac);

        Vector3 currEuler = transform.localRotation.eulerAngles;
        currEuler.z = frac * rotationAmount;
        transform.localRotation = Quaternion.Euler(currEuler); 

        // X and y scale grow toward targetScale while z grows toward a fixed 0.75, starting from
        // zero at frac 0.
        Vector3 towards = Vector3.Lerp(Vector3.zero, new Vector3(targetScale, targetScale, 0.75f), frac);
        transform.localScale = towards; 
    }

    public void SetFinalRotation(float delay,
                                 float rotationTime,
                                 float startRot,
                                 float rotationAmount, 
                                 bool useAnimationCurve) {
        // The initial rotation state is reused and the start angle is applied afterwards, so
        // preRotJump listeners see the zeroed rotation, not startRot.
        SetInitialRotationState(delay,
                                rotationTime,
                                rotationAmount, 
                                useAnimationCurve);

        finalRotationStartRot = startRot;
        Vector3 currEuler = transform.localRotation.eulerAngles;
        currEuler.z = finalRotationStartRot;
        
        transform.localRotation = Quaternion.Euler(currEuler);
        // Nothing in this class clears finalRotationActive, so later InitialRotationState runs
        // keep adding finalRotationStartRot and, when the curve is used, keep scaling by
        // theEndFadeInCurve.
        finalRotationActive = true; 
    }

    public void SetInitialRotationState(float delay,
                                        float rotationTime,
                                        float rotationAmount,
                                        bool useAnimationCurve) {
        this.delay = delay;
        this.rotationTime = rotationTime;
        this.rotationAmount = rotationAmount;
        this.useAnimationCurve = useAnimationCurve; 
        myState = InitialRotationState; 
        stateTimer = 0.0f;
        Vector3 currEuler = transform.localRotation.eulerAngles;
        currEuler.z = 0.0f;
        transform.localRotation = Quaternion.Euler(currEuler);
        // The event fires after z has been zeroed, passing the rotation the cube is about to spin
        // away from.
        if (preRotJump != null) {
            preRotJump(transform.localRotation);
        }
    }

    public void ResetRot() {
        myState = null;
        stateTimer = 0.0f;
        rotationAmount = 0.0f;
        Vector3 currEuler = transform.localRotation.eulerAngles;
        currEuler.z = 0.0f;
        transform.localRotation = Quaternion.Euler(currEuler);
    }
    /// <summary>
    /// The angle is recomputed from the timer rather than read from the transform, so it leaves out
    /// finalRotationStartRot and the fade-in. It returns 0 during the delay and, without the curve,
    /// returns rotationAmount once the timer passes delay + rotationTime.
    /// </summary>
    public float GetCurrentRot() {
        if (stateTimer <= delay) {
            return 0.0f; 
        }        
        float rotFrac = Mathf.InverseLerp(delay, delay + rotationTime, stateTimer);
        
        if (useAnimationCurve) {
            rotFrac = rotationCurve.Evaluate(rotFrac);
        }

        return rotFrac * rotationAmount;
    }

    private void InitialRotationState() {
        if (stateTimer <= delay) {
            return;
        }

        float frac = Mathf.InverseLerp(delay, delay + rotationTime, stateTimer);
        float fadeIn = 1.0f;
        if (finalRotationActive) {
            fadeIn = theEndFadeInCurve.Evaluate(frac);
        }
        if (useAnimationCurve) {
            // The fade-in scales only the curved fraction; without useAnimationCurve the linear
            // frac is used and fadeIn has no effect.
            frac = rotationCurve.Evaluate(frac) * fadeIn; 
        }

        Vector3 currEuler = transform.localRotation.eulerAngles;
        // Example: rotationAmount 90, finalRotationStartRot 30 and frac 0.5 give z = 75.
        currEuler.z = (frac * rotationAmount) + finalRotationStartRot;
        transform.localRotation = Quaternion.Euler(currEuler);
    }

    private void EndRotationStarted() {
        endRotationStarted = true; 
    }
    
    void Update() {
        if (!isSpawned) {
            return;
        }

        // The timer only advances while a state is set, so ResetRot both freezes it and zeroes it.
        if (myState != null) {
            stateTimer += Time.deltaTime;
            myState(); 
           
        }

        if (!endRotationStarted) {
            Vector3 pos = transform.localPosition;
            // Until endRotationStarted is set, local z follows a quarter of the world x scale;
            // e.g. a scale of 8 puts the cube at z 2.
            pos.z = transform.lossyScale.x * 0.25f;
            transform.localPosition = pos;
        }
        
        if (renderer.enabled) {
            // Nothing here turns the renderer back on once it is hidden.
            if (transform.lossyScale.x > 50) {
                renderer.enabled = false; 
            }
        }
    }
}
