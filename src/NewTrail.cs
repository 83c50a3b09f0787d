/*
 * Draws a fading afterimage trail behind the player on every physics step. FixedUpdate records the
 * player's shape, position, rotation and speed into a PlayerHistory component. RenderHistory then
 * walks back through that history, blending neighbouring samples, and places pooled copies of
 * square, circle or triangle objects along the path. Start builds a pool of historySize renderers
 * per shape, plus ten materials whose alpha steps by 1/255, and shapeUsedIndex counts how much of
 * each pool the current step has used.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewTrail : MonoBehaviour
{
    private VisualShapes visualPlayer;
    private MyCharacterController player;
    private PlayerHistory history;
	
    private void Start()
    {
        history = GetComponent<PlayerHistory>();
        player = Globals.player.GetComponent<MyCharacterController>();
        visualPlayer = player.GetComponentInChildren<VisualShapes>();

        // The templates are hidden so that only the instantiated copies ever show.
        circleTemplate.renderer.enabled = false;
        squareTemplate.renderer.enabled = false;
        triangleTemplate.renderer.enabled = false;

        // These ten copies are recoloured on every render with alpha j/255, so material j covers
        // alphas up to 9/255.
        for (int i = 0; i < 10; i++)
        {
            Material mat = new Material(trailProjectMaterial);
            Color clr = mat.color;
            clr.a = i;
            mat.color = clr;
            sharedMaterials.Add(mat);
        }      
        // Each pool holds historySize hidden renderers, which caps how many copies of one shape
        // the trail can show at once.
        for (int i = 0; i < historySize; i++)
        {
            GameObject g = Instantiate(circleTemplate) as GameObject;
            g.transform.parent = transform;
            g.renderer.enabled = false;
            circles.Add(g.renderer);
        }

        for (int i = 0; i < historySize; i++)
        {
            GameObject g = Instantiate(squareTemplate) as GameObject;
            g.transform.parent = transform;
            g.renderer.enabled = false;
            squares.Add(g.renderer);
        }

        for (int i = 0; i < historySize; i++)
        {
            GameObject g = Instantiate(triangleTemplate) as GameObject;
            g.transform.parent = transform;
            g.renderer.enabled = false;
            triangles.Add(g.renderer);
        }

        shapeUsedIndex[0] = 0;
        shapeUsedIndex[1] = 0;
        shapeUsedIndex[2] = 0;
    }

    /// <summary>
    /// While force-move is active, the z position comes from the visual child. Speed is zero when
    /// the player is dead. In fly-scrolling mode it is the scroll speed, otherwise the velocity
    /// minus the x and y of the ground velocity.
    /// </summary>
    private void UpdateHistory()
    {
        Vector3 pos = player.transform.position;
        if (player.IsForceMoveActive())
        {
            pos.z = visualPlayer.transform.position.z;
        }
        float speed = 0;
        if (!player.IsDead()) 
        {
            Vector2 gv = new Vector2(player.GetGroundVelocity().x, player.GetGroundVelocity().y);
            if (visualPlayer.GetComponent<VisualShapes>().GetFlyScrollingSpeed() > 0f)
            {
                speed = visualPlayer.GetComponent<VisualShapes>().GetFlyScrollingSpeed();
            }
            else
            {
                speed = (player.GetVelocity() - gv).magnitude;
            }
        }
        history.UpdateHistory(visualPlayer.GetCurrentShape(), pos, rotationPivot.localRotation.eulerAngles.z, speed);
        // In fly-scrolling mode every sample from index 1 on is moved down by scroll speed times
        // fixedDeltaTime. For example, speed 5 with a step of 0.02 moves them 0.1 units, so the
        // trail streams downward.
        if (visualPlayer.GetComponent<VisualShapes>().GetFlyScrollingSpeed() > 0f)
        {
            scrollModeCount++;
            float gap = Mathf.Abs(history.GetPos(0).y - history.GetPos(1).y);
            if (visualPlayer.GetComponent<VisualShapes>().GetFlyScrollingSpeed() > 0f)
            {
                gap = 0;
            }
            for (int i = 1; i < PlayerHistory.historySize; i++)
            {
                if (i < scrollModeCount)
                {
                    history.AddToPos(i, Vector3.down * gap);
                }
                history.AddToPos(i, Vector3.down * Time.fixedDeltaTime * visualPlayer.GetComponent<VisualShapes>().GetFlyScrollingSpeed() * 1f);
            }
        }
    }

    /// <summary>
    /// Index 0 gives squares, 2 gives triangles and any other value gives circles. RenderHistory
    /// passes the int cast of VisualShapes.PlayerShapes here.
    /// </summary>
    List<Renderer> GetShapeList(int playerShape)
    {
        if (playerShape == 0)
        {
            return squares;
        }
        else if (playerShape == 2)
        {
            return triangles;
        }
        else
        {
            return circles;
        }
    }

    private void RenderHistory()
    {
        for (int j = 0; j < sharedMaterials.Count; j++)
        {
            Color clr = visualPlayer.GetColor();
            clr.a = (float)j / 255;
            sharedMaterials[j].color = clr;
        }

        float offset = 0;
        for (int i = 0; i < 3; i++)
        {
            List<Renderer> renderers = GetShapeList(i);

            // disable the renderers that were used last time
            for (int j = 0; j < renderers.Count; j++)
            {
                // Renderers are enabled from index 0 upward, so the first disabled one marks the
                // end of the run used on the previous step.
                if (renderers[j].enabled == false)
                {
                    break;
                }
                renderers[j].enabled = false;
            }
        }

        shapeUsedIndex[0] = 0;
        shapeUsedIndex[1] = 0;
        shapeUsedIndex[2] = 0;

        int currentIndex = 0;
        float previousColorAlphaScale = 1;
        if (Globals.colorChangeSystem.GetPreviousColorSphere())
        {
            previousColorAlphaScale = Globals.colorChangeSystem.GetPreviousColorSphere().trailAlphaScale;
        }
        // Trail length shrinks from tailTime to half of it as the newest speed goes from 8 to 12.
        // At speed 10 the length is 0.25 × 0.75 = 0.1875.
        while (offset < tailTime * (1 - 0.5f * Mathf.InverseLerp(8, 12, history.GetSpeed(0))))
        {
            // The time offset becomes a fractional history index, and param blends the lower and
            // upper samples for position and rotation.
            int indexLower = Mathf.FloorToInt(offset / Time.deltaTime);
            int indexUpper = Mathf.CeilToInt(offset / Time.deltaTime);
            if (indexLower < 0) indexLower = 0;
            float param = Mathf.InverseLerp(indexLower, indexUpper, offset / Time.fixedDeltaTime);
            VisualShapes.PlayerShapes shape = history.GetShape(indexLower);
            int shapeIndex = (int)shape;

            List<Renderer> renderers = GetShapeList(shapeIndex);

            Vector3 pos = history.GetPos(indexLower) * (1 - param) + history.GetPos(indexUpper) * param;
            // Every copy is placed at the fixed depth z = 5.
            pos.z = 5;
            renderers[shapeUsedIndex[shapeIndex]].transform.position = pos;
            
            float rot = history.GetRot(indexLower) * (1 - param) + history.GetRot(indexUpper) * param;
            Vector3 rotE = new Vector3(0, 0, rot);
            renderers[shapeUsedIndex[shapeIndex]].transform.localRotation = Quaternion.Euler(rotE);
            
            float playerSpeed = Mathf.Lerp(0, 1, history.GetSpeed(indexLower));
            // Alpha fades linearly toward the tail and is scaled by the previous colour sphere
            // factor and by speed clamped to 0..1. At the head with full speed, 0.02 becomes index
            // 5.
            float alpha = this.alpha * (1 - offset / tailTime) * previousColorAlphaScale * playerSpeed;

            renderers[shapeUsedIndex[shapeIndex]].enabled = true;
            renderers[shapeUsedIndex[shapeIndex]].sharedMaterial = GetMaterialFromAlpha(alpha);
            shapeUsedIndex[shapeIndex]++;
            float t = Mathf.InverseLerp(9, 15, history.GetSpeed(0));
            t = 1 - 0.5f * t;
            // Spacing grows from 0.007 at the head to 0.035 at the tail and is cut by up to half
            // at speeds from 9 to 15, so copies bunch near the player.
            offset += Mathf.Lerp(timeStep, timeStep2, offset / tailTime) * t;
        }
    }

    private Material GetMaterialFromAlpha(float a)
    {
        // Alpha is rounded to steps of 1/255 and capped at the last material, index 9.
        int index = Mathf.RoundToInt(a * 255);
        index = Mathf.Min(index, sharedMaterials.Count - 1);
        return sharedMaterials[index];
    }

    const int historySize = 50;
    const float tailTime = 0.25f;
    const float timeStep = 0.007f;
    const float timeStep2 = 0.035f;
    public GameObject squareTemplate;
    public GameObject circleTemplate;
    public GameObject triangleTemplate;

    public Transform rotationPivot;
    public AnimationCurve alphaCurve;
    public Material trailProjectMaterial;
    public float alpha = 0.02f;
    private int scrollModeCount;
    private float momentumAlpha = 0;
    List<Renderer> circles = new List<Renderer>();
    List<Renderer> triangles = new List<Renderer>();
    List<Renderer> squares = new List<Renderer>();
    int[] shapeUsedIndex = new int[3];
    List<Material> sharedMaterials = new List<Material>();

    private void FixedUpdate()
    {
        UpdateHistory();
        // Until the history holds historySize samples, the current state is recorded that many
        // more times, so the trail always has enough samples to read.
        if (history.CurrentHistorySize() >= historySize)
        {
            RenderHistory();
        }
        else
        {
            for (int i = 0; i < historySize; i++)
            {
                UpdateHistory();
            }
            RenderHistory();
        }
    }
}
