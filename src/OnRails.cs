/*
 * Steers a target character along a path made of this object's child transforms by writing
 * movement and sprint values into the target's VirtualGamepad. Initialize copies each child's
 * position, in child order, into vectorpath. While active, each Update reads the player's forward
 * input and sprint button, finds the path point nearest the target and aims it at the next point,
 * or at the previous one when reverse is set. Reaching the end point calls Stop, which either
 * flips direction for patrol or ends the run. Start must run before Play, because the gamepad
 * reference is fetched there.
 */
using UnityEngine;
using System.Collections.Generic;
using CinemaDirector;

/// <summary>
/// Handles sprinting on rails and all as well.
/// </summary>
[RequireComponent(typeof(RailPointHelper))]
public class OnRails : MonoBehaviour
{
    /// <summary>
    /// Floor for walk speed: the gamepad gets Mathf.Max(walkInput * ControllableWalk,
    /// ConstantWalk), so with no input the target still moves at 0.3, and full input with
    /// ControllableWalk 1 gives 1. The sprint pair works the same way.
    /// </summary>
    public float ConstantWalk = 0.3f;
    public float ConstantSprint;
    public bool ControllableOnEnd;

    public EventPlay onEndEvent;

    public Cutscene onEndCutscene;

    public float ControllableWalk = 1;
    public float ControllableSprint = 1;

    public bool active;
    /// <summary>
    /// When true, changer points no longer overwrite the four speed values, so values set from
    /// outside stay in force.
    /// </summary>
    public bool lockValues;

    float delayduration = 10;

    /// <summary>
    /// patrol is incompatible with controllableOnEnd
    /// </summary>
    public bool patrol;

    /// <summary>
    /// Chooses the direction of travel; Stop flips it in patrol mode, so the target shuttles
    /// between the two ends.
    /// </summary>
    public bool reverse;

    public GameObject target;

    [System.Serializable]
    public class RailPointInfo
    {
        public float ConstantWalk = 0.3f;
        public float ControllableWalk = 1;
        public float ConstantSprint;
        public float ControllableSprint = 1;

        public float delay;
        public bool changer;
        public Vector3 Position;
        public Quaternion Rotation;

        public void Set(RailPointInfo info)
        {
            ConstantWalk = info.ConstantWalk;
            ConstantSprint = info.ConstantSprint;
            ControllableWalk = info.ControllableWalk;
            ControllableSprint = info.ControllableSprint;
            delay = info.delay;
            changer = info.changer;
            Position = info.Position;
            Rotation = info.Rotation;
        }
    }

    List<RailPointInfo> vectorpath;
    VirtualGamepad Gamepad;
    MovementBiped movement;

    bool _initialized;
    public bool Initialized { get { return _initialized; } }

    float elapsed = 0;

    #region PublicInterface

    public void SetControllableSprint(float val)
    {
        ControllableSprint = val;
    }

    #endregion

    void Start()
    {
        Gamepad = target.GetComponentInChildren<VirtualGamepad>();
        movement = target.GetComponentInChildren<MovementBiped>();
        Initialize();
        if (active)
            Play();
    }

    public void Initialize()
    {
        // Rebuilds from scratch, so calling it again picks up added or removed rail children;
        // positions are copied here, so a child moved later has no effect until the next call.
        vectorpath = new List<RailPointInfo>();
        foreach (Transform rail in transform)
        {
            RailPointHelper helper = rail.gameObject.GetComponent<RailPointHelper>();

            // Children with a RailPointHelper become changer points carrying the helper's speeds;
            // other children copy this component's values as they are at this moment.
            vectorpath.Add(helper != null ? new RailPointInfo()
            { Position = rail.transform.position, changer = true, ConstantWalk = helper.ConstantWalk, ConstantSprint = helper.ConstantSprint, ControllableWalk = helper.ControllableWalk, ControllableSprint = helper.ControllableSprint }
                : new RailPointInfo() { Position = rail.transform.position, ConstantWalk = ConstantWalk, ConstantSprint = ConstantSprint, ControllableWalk = ControllableWalk, ControllableSprint = ControllableSprint });
        }

        _initialized = true;
    }

    void Update()
    {
        if (!active)
            return;

        float walkinput;
        // Only the forward axis of the movement input is used; sideways input does nothing on the
        // rail.
        Vector2 movementInput = PlayerInput.ProcessMovementInput();
        walkinput = movementInput.y;

        float sprintinput = PlayerInput.GetValue(PlayerInput.Buttons.GAME_SPRINT);

        if (!reverse)
            TraversePath(vectorpath, walkinput, sprintinput);
        else TraversePathReverse(vectorpath, walkinput, sprintinput);
    }

    void TraversePathReverse(List<RailPointInfo> points, float walkInput, float sprintInput, Character.TraversePathEndDelegate callback = null)
    {
        int closestIndex = 0;
        float distance = float.MaxValue;

        //Gets closest point
        for (int i = points.Count - 1; i >= 0; i--)
        {
            float curr = Vector3.Distance(points[i].Position, target.transform.position);
            // Equal distances do not skip, so on a tie the point checked later wins: the lower
            // index here, the higher index in TraversePath.
            if (curr > distance)
                continue;
            else
            {
                distance = curr;
                closestIndex = i;
            }
        }

        // Reverse travel ends once the first point is the nearest one, roughly halfway along the
        // first segment.
        if (closestIndex == 0)
        {
            Stop();
            return;
        }

        // Heads for the point before the nearest one. With points at x = 0, 10 and 20 and the
        // target at x = 12, the nearest is index 1, so the target is steered toward index 0.
        int index = closestIndex > 0 ? closestIndex - 1 : closestIndex;
        RailPointInfo point = points[index];

        if (point.changer)
        {
            if (!lockValues)
            {
                ConstantWalk = point.ConstantWalk;
                ConstantSprint = point.ConstantSprint;
                ControllableWalk = point.ControllableWalk;
                ControllableSprint = point.ControllableSprint;
            }
        }

        // Height is dropped so the direction lies in the horizontal plane; a target exactly above
        // the point gives a zero vector and no movement.
        Vector2 point2d = new Vector2(point.Position.x, point.Position.z);
        Vector2 target2d = new Vector2(target.transform.position.x, target.transform.position.z);

        Vector2 output = (point2d - target2d).normalized;
        Vector3 v3Output = new Vector3(output.x, 0, output.y);

        Gamepad.SetMovementInput(v3Output * Mathf.Max(walkInput * ControllableWalk, ConstantWalk));
        Gamepad.SprintValue = Mathf.Max(sprintInput * ControllableSprint, ConstantSprint);
    }

    void TraversePath(List<RailPointInfo> points, float walkInput, float sprintInput, Character.TraversePathEndDelegate callback = null)
    {
        int closestIndex = 0;
        float distance = float.MaxValue;

        //Gets closest point
        for (int i = 0; i < points.Count; i++)
        {
            float curr = Vector3.Distance(points[i].Position, target.transform.position);
            if (curr > distance)
                continue;
            else
            {
                distance = curr;
                closestIndex = i;
            }
        }

        // Forward travel ends once the last point is nearest; with points at x = 0, 10 and 20 that
        // happens when the target reaches x = 15, since the tie goes to the last point.
        if (closestIndex == points.Count - 1)
        {
            Stop();
            return;
        }

        int index = closestIndex < points.Count - 1 ? closestIndex + 1 : closestIndex;
        RailPointInfo point = points[index];

        if (point.changer)
        {
            if (!lockValues)
            {
                ConstantWalk = point.ConstantWalk;
                ConstantSprint = point.ConstantSprint;
                ControllableWalk = point.ControllableWalk;
                ControllableSprint = point.ControllableSprint;
            }
        }

        Vector2 point2d = new Vector2(point.Position.x, point.Position.z);
        Vector2 target2d = new Vector2(target.transform.position.x, target.transform.position.z);

        Vector2 output = (point2d - target2d).normalized;
        Vector3 v3Output = new Vector3(output.x, 0, output.y);

        Gamepad.SetMovementInput(v3Output * Mathf.Max(walkInput * ControllableWalk, ConstantWalk));
        Gamepad.SprintValue = Mathf.Max(sprintInput * ControllableSprint, ConstantSprint);
    }

    public void Play()
    {
        active = true;
        Gamepad.ReadPlayerInput(false);
    }

    public void Stop()
    {
        // Patrol returns before any end handling and leaves active set, so the next Update steers
        // back the other way; ControllableOnEnd, the end event, the cutscene and deactivation are
        // never reached.
        if (patrol)
        {
            reverse = !reverse;
            return;
        }

        if (ControllableOnEnd)
            Gamepad.ReadPlayerInput(true);

        if (onEndEvent != null)
            onEndEvent.TriggerEvent();

        if (onEndCutscene != null)
            onEndCutscene.Play();

        // Movement is zeroed before the object is disabled, because once inactive, Update no
        // longer writes to the gamepad.
        Gamepad.SetMovementInput(Vector3.zero);
        active = false;
        gameObject.SetActive(false);
    }

    void OnDrawGizmos()
    {
        if (vectorpath == null)
            return;

        if (vectorpath.Count == 0)
            return;

        var v = vectorpath[0];
        // Changer points draw as larger orange spheres and plain points as small green ones; cyan
        // lines link consecutive points.
        Gizmos.color = v.changer ? new Color(1f, 0.6f, 0) : Color.green;
        Gizmos.DrawWireSphere(v.Position, v.changer ? 0.5f : 0.2f);

        if (vectorpath.Count > 1)
            for (int i = 1; i < vectorpath.Count; i++)
            {
                v = vectorpath[i];
                Gizmos.color = v.changer ? new Color(1f, 0.6f, 0) : Color.green;
                Gizmos.DrawWireSphere(v.Position, v.changer ? 0.5f : 0.2f);

                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(vectorpath[i].Position, vectorpath[i - 1].Position);
            }
    }
}
