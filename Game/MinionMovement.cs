/*
 * Walks a rigidbody minion along one lane of tagged waypoints. initialize must run first: it
 * collects the lane's waypoints in name order, reverses them for player 2 and places the minion on
 * the first, and until then FixedUpdate does nothing. Each physics step steers toward the next
 * waypoint, advancing within 1 unit and lowering the minion's kill points at intermediate
 * waypoints. Stats and flags are read by name from the "Minion" component.
 */
using System;

[Serializable]
public class MinionMovement : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Starts at 1 because initialize places the minion on waypoint 0.
    /// </summary>
    private int currentWaypoint = 1;
    public float posY;
    public UnityScript.Lang.Array waypoints = new UnityScript.Lang.Array();
    private object minionComponent;
    private bool initialized;

    public virtual void initialize(int lineNo)
    {
        object orderedwaypoints = default(object);
        // Lanes 0, 1 and 2 map to the top, middle and bottom waypoint tags.
        if (lineNo == 0) orderedwaypoints = OrderWaypointsByName("WaypointTop");
        else if (lineNo == 1) orderedwaypoints = OrderWaypointsByName("WaypointMiddle");
        else if (lineNo == 2) orderedwaypoints = OrderWaypointsByName("WaypointBottom");
        // With no matching waypoints the minion is removed over the network and initialized stays
        // false.
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityScript.Lang.UnityRuntimeServices.GetProperty(orderedwaypoints, "length"), 0))
        {
            UnityEngine.Network.Destroy(gameObject);
            return;
        }
        foreach (object waypoint in (System.Collections.IEnumerable)orderedwaypoints)
        {
            waypoints.Push(UnityScript.Lang.UnityRuntimeServices.GetProperty(waypoint, "transform"));
        }
        minionComponent = GetComponent("Minion");
        // Player 2 walks the same lane from the opposite end.
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityScript.Lang.UnityRuntimeServices.GetProperty(minionComponent, "playerId"), 2)) waypoints.Reverse();
        // Only x and z come from the waypoint; height is fixed at posY, which targets also use, so
        // steering stays horizontal.
        transform.position = new UnityEngine.Vector3(Convert.ToSingle(UnityScript.Lang.UnityRuntimeServices.GetProperty(UnityScript.Lang.UnityRuntimeServices.GetProperty(waypoints[0], "position"), "x")), posY, Convert.ToSingle(UnityScript.Lang.UnityRuntimeServices.GetProperty(UnityScript.Lang.UnityRuntimeServices.GetProperty(waypoints[0], "position"), "z")));
        initialized = true;
    }
    
    public virtual void FixedUpdate()
    {
        if (!(initialized)) return;
        if (currentWaypoint < waypoints.length && !Boo.Lang.Runtime.RuntimeServices.ToBool(UnityScript.Lang.UnityRuntimeServices.GetProperty(minionComponent, "stop")))
        {
            UnityEngine.Vector3 currentPosition = (UnityEngine.Vector3)(UnityScript.Lang.UnityRuntimeServices.GetProperty(waypoints[currentWaypoint], "position"));
            currentPosition.y = posY;
            UnityEngine.Vector3 direction = currentPosition - transform.position;
            UnityEngine.Vector3 velocity = rigidbody.velocity;
            float speed = 0;
            // Arrival steps set no new velocity, so the body keeps its previous one for that step.
            if (direction.magnitude < 1f)
            {
                if (currentWaypoint < waypoints.length - 1)
                {
                    object minionAttributes = UnityScript.Lang.UnityRuntimeServices.GetProperty(minionComponent, "minionAttr");
                    // Shrinks by goldReduction percent at every waypoint except the last,
                    // compounding: 50 with goldReduction 10 becomes 45, then 40.5.
                    float reducedKillPoints = Convert.ToSingle(UnityScript.Lang.UnityRuntimeServices.GetProperty(minionAttributes, "killPoints")) * ((100f - Convert.ToSingle(UnityScript.Lang.UnityRuntimeServices.GetProperty(minionComponent, "goldReduction"))) / 100f);
                    Boo.Lang.Runtime.RuntimeServices.SetProperty(minionAttributes, "killPoints", reducedKillPoints);
                    UnityScript.Lang.UnityRuntimeServices.PropagateValueTypeChanges(new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[] { new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(minionComponent, "minionAttr", minionAttributes) });
                }
                currentWaypoint++;
            }
            else
            {
                // Slowdown is a percentage: minionSpeed 40 with slowdown 25 gives 30.
                speed = Convert.ToSingle(UnityScript.Lang.UnityRuntimeServices.GetProperty(UnityScript.Lang.UnityRuntimeServices.GetProperty(minionComponent, "minionAttr"), "minionSpeed")) * ((100f - Convert.ToSingle(UnityScript.Lang.UnityRuntimeServices.GetProperty(minionComponent, "slowdown"))) / 100f);
                // Above speed 20, the minion drops to 20 once within speed / 20 * 2 + 1 of the
                // target; for speed 30 that radius is 4 units.
                if (speed > 20f && UnityEngine.Vector3.Distance(transform.position, (UnityEngine.Vector3)(UnityScript.Lang.UnityRuntimeServices.GetProperty(waypoints[currentWaypoint], "position"))) <= speed / 20f * 2 + 1f)
                {
                    speed = 20f;
                }
                velocity = direction.normalized * speed;
                rigidbody.velocity = velocity;
                transform.rotation = UnityEngine.Quaternion.LookRotation(rigidbody.velocity);
            }
        }
        else
        {
            float startX = Convert.ToSingle(UnityScript.Lang.UnityRuntimeServices.GetProperty(UnityScript.Lang.UnityRuntimeServices.GetProperty(waypoints[0], "position"), "x"));
            // Applies only within 2 units either side of the first waypoint's x; this branch
            // leaves velocity untouched.
            if (rigidbody.position.x < startX + 2 && rigidbody.position.x > startX - 2)
            {
                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityScript.Lang.UnityRuntimeServices.GetProperty(minionComponent, "playerId"), 1))
                {
                    UnityEngine.Quaternion rotation = transform.rotation;
                    // Writes the raw quaternion component rather than an angle, with the sign
                    // chosen by player.
                    rotation.y = 0.7f;
                    transform.rotation = rotation;
                }
                else
                {
                    UnityEngine.Quaternion rotation = transform.rotation;
                    rotation.y = -0.7f;
                    transform.rotation = rotation;
                }
            }
        }
    }

    /// <summary>
    /// The next FixedUpdate steers toward this index; a value at or past waypoints.length stops
    /// steering.
    /// </summary>
    public virtual void setCurrentWaypoint(int cw)
    {
        currentWaypoint = cw;
    }

    /// <summary>
    /// Names are compared as text, so Waypoint10 sorts before Waypoint2, and no match gives an
    /// empty array. If two objects share a name, both are added for each copy of it, so each
    /// appears twice.
    /// </summary>
    public virtual UnityEngine.GameObject[] OrderWaypointsByName(object tag)
    {
        UnityScript.Lang.Array waypointNames = new UnityScript.Lang.Array();
        UnityScript.Lang.Array orderedwaypoints = new UnityScript.Lang.Array();
        UnityEngine.GameObject[] waypoints = UnityEngine.GameObject.FindGameObjectsWithTag((string)Boo.Lang.Runtime.RuntimeServices.Coerce(tag, typeof(string)));
        foreach (UnityEngine.GameObject waypoint in waypoints)
        {
            waypointNames.Push(waypoint.name);
        }
        waypointNames.Sort();
        foreach (object waypointName in waypointNames)
        {
            string wp = (string)Boo.Lang.Runtime.RuntimeServices.Coerce(waypointName, typeof(string));
            foreach (UnityEngine.GameObject waypoint in waypoints)
            {
                if (waypoint.name == wp)
                {
                    orderedwaypoints.Push(waypoint);
                }
            }
        }
        return ((UnityEngine.GameObject[])(orderedwaypoints.ToBuiltin(typeof(UnityEngine.GameObject))));
    }
}
