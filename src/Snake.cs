/*
 * Walks an object through the children of pathParent, one waypoint per beat of its own
 * BeatListener. Each beat moves it at most 1.5 units, and it snaps onto the waypoint once within
 * 0.2 of it. Start picks the nearest child as the current index, unless setStartIndex is zero or
 * more. All moves go through SetPosition, which also drags connectedScaleBlock. With teleportBack
 * the object jumps from the end of the path to its start instead of wrapping around to walk there.
 */
using UnityEngine;

public class Snake : MonoBehaviour
{
    public Transform pathParent;
    public bool reverse;
    public bool teleportBack;
    int pathIndex;
    public int setStartIndex = -1;
    public ScaleBeatBlock connectedScaleBlock;

	// Use this for initialization
	void Start ()
    {
        this.GetComponent<BeatListener>().onBeat += OnBeat;
        Transform closest = null;
        float closestDistance = float.MaxValue;

        // Remains int.MaxValue if pathParent has no children.
        int closestIndex = int.MaxValue;

        for (int i = 0; i < this.pathParent.GetChildCount(); i++)
        {
            Transform point = this.pathParent.GetChild(i);

            // Squared distances are compared, which avoids a square root without changing which
            // point is nearest.
            float distSqr = (this.transform.position - point.position).sqrMagnitude;
            if (distSqr < closestDistance)
            {
                closestDistance = distSqr;
                closest = point;
                closestIndex = i;
            }
        }

        pathIndex = closestIndex;
        if (setStartIndex >= 0)
        {
            pathIndex = setStartIndex;
        }
	}

    /// <summary>
    /// Both objects receive the same position, so the connected block stays on the snake.
    /// Rigidbodies are moved with MovePosition.
    /// </summary>
    void SetPosition(Vector3 pos)
    {
        if (this.rigidbody)
        {
            this.rigidbody.MovePosition(pos);
        }
        else
        {
            this.transform.position = pos;
        }

        if (connectedScaleBlock)
        {

            if (connectedScaleBlock.rigidbody)
            {
                connectedScaleBlock.rigidbody.MovePosition(pos);
            }
            else
            {
                connectedScaleBlock.transform.position = pos;
            }
        }
    }

    void OnBeat()
    {
        // Indices wrap: with 4 points, going forward from 3 gives 0, and going in reverse from 0
        // gives 3.
        int newIndex = -1;
        if (!this.reverse)
        {
            newIndex = pathIndex + 1;
            if (newIndex >= this.pathParent.GetChildCount())
            {
                newIndex = 0;
            }
        }
        else
        {
            newIndex = pathIndex - 1;
            if (newIndex < 0)
            {
                newIndex = this.pathParent.GetChildCount() - 1;
            }
        }

        // Example: a waypoint 4 units away is reached on the third beat (1.5, 1.5, then the last
        // 1.0). pathIndex only advances on the snapping beat.
        Vector3 newPos = Vector3.MoveTowards(this.transform.position, this.pathParent.GetChild(newIndex).position, 1.5f);
        Vector3 diff = newPos - this.pathParent.GetChild(newIndex).position;
        if(diff.sqrMagnitude < 0.2f * 0.2f)
        {
            
            SetPosition(this.pathParent.GetChild(newIndex).position);

            // On reaching the final point, forward or reverse, the object is placed on the
            // opposite end and pathIndex is set there, so the next beat starts the path again.
            if (this.teleportBack)
            {
                if (!this.reverse && newIndex == this.pathParent.GetChildCount() - 1)
                {
                    SetPosition(this.pathParent.GetChild(0).position);

                    pathIndex = 0;
                    return;
                }
                else
                    if (this.reverse && newIndex == 0)
                    {
                        SetPosition(this.pathParent.GetChild(this.pathParent.GetChildCount() - 1).position);
                        pathIndex = (this.pathParent.GetChildCount() - 1);
                        return;
                    }
            }

            pathIndex = newIndex;
            
        }
        else
        {
            SetPosition(newPos);
        }

    }

    /// <summary>
    /// Draws a unit wire cube at each waypoint so the path is visible in the editor.
    /// </summary>
    void OnDrawGizmos()
    {
        for (int i = 0; i < this.pathParent.GetChildCount(); i++)
        {
            Transform point = this.pathParent.GetChild(i);
            Gizmos.DrawWireCube(point.position, Vector3.one);
        }
    }
}
