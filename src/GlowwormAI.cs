/*
 * Moves a glowworm over the inherited waypoint graph, makes it flee the mouse, and once caught
 * makes it wander around the bottle point for its colour while a replacement spawns. Start picks
 * speed and effects from the object's tag, gathers the bottle and respawn event points, chooses a
 * start node and then starts LogicAI. LogicAI runs once per frame. When the mouse is within
 * distanceToMouse it reroutes through MouseEffect and FarWaypoint and gains a speed boost;
 * otherwise it picks a new node via RandomNextWaypoint each time the current one is reached. A
 * node's free flag is set false when it becomes the target and true when it is left. The respawn
 * flag has to be set before Start runs, and RespawnNextGlow does this right after creating the
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GlowwormAI : BaseAI {

    /// <summary>
    /// Holds per-axis maximums from the inspector; Start swaps them for a random vector in that
    /// range, and every node position is then shifted by minus this vector, so each glowworm
    /// follows its own displaced copy of the path.
    /// </summary>
    public Vector3 offset;
    /// <summary>
    /// Copied into radiusPoint in Start: the distance at which a node counts as reached, also
    /// passed to MouseEffect as radiusNode.
    /// </summary>
    public float smoothPath = 10f;
    public float angleSpeed = 30f;
    public Vector2 speedMinMaxBlue = new Vector2(100, 250);
    public Vector2 speedMinMaxRed = new Vector2(100, 250);
    public Vector2 speedMinMaxYellow = new Vector2(100, 250);
    public Vector2 speedMinMaxGreen = new Vector2(100, 250);
    public int distanceToMouse = 100;
    public GameObject effectToBottleBlue;
    public GameObject effectToBottleRed;
    public GameObject effectToBottleYellow;
    public GameObject effectToBottleGreen;
    public GameObject effectDestroyBlue;
    public GameObject effectDestroyRed;
    public GameObject effectDestroyYellow;
    public GameObject effectDestroyGreen;
    /// <summary>
    /// lastNode and nextNode are indices into waypoints: the node just left and the node currently
    /// steered toward.
    /// </summary>
    private int lastNode;
    private int nextNode;
    private Transform mTransf;
    /// <summary>
    /// Passed by ref to RotateLook, and reset to 0 each time the steering target changes.
    /// </summary>
    private float t;
    private float rotateSpeed = 50f;
    private MainGlowworm main;
    private float speed;
    /// <summary>
    /// A value of exactly 1 means no mouse influence; MouseEffect writes a larger value. Node
    /// arrival and the normal turn rate both test it with == 1f.
    /// </summary>
    private float speedAdd = 1f;
    private float radiusPoint = 10f;
    /// <summary>
    /// The last free event point marked "bottle" whose colour property matches typeGlow; stays null
    /// if there is none.
    /// </summary>
    private Waypoint bottle;
    private bool isBottle;
    private string typeGlow;
    private GameObject effectDestroy;
    private GameObject effectToBottle;
    private string[] supportPoint = new string[] { "  -nLink", "  -freeLink", "  -freeLink_0000_pointEvent" };
    /// <summary>
    /// The order matters: GetProperty compares against index 0 for bottle points and index 1 for
    /// respawn points.
    /// </summary>
    private string[] state = new string[] { "bottle", "respawn" };
    private List<Waypoint> respawnPoint = new List<Waypoint>();
    private bool respawn;

    void Start()
    {
        // For any other tag, speed stays 0 and typeGlow and the effect prefabs stay null.
        switch (this.gameObject.tag)
        {
            case "blue_glow":
                typeGlow = "blue";
                speed = Random.Range(speedMinMaxBlue.x, speedMinMaxBlue.y);
                effectDestroy = effectDestroyBlue;
                effectToBottle = effectToBottleBlue;
                break;
            case "red_glow":
                typeGlow = "red";
                speed = Random.Range(speedMinMaxRed.x, speedMinMaxRed.y);
                effectDestroy = effectDestroyRed;
                effectToBottle = effectToBottleRed;
                break;
            case "green_glow":
                typeGlow = "green";
                speed = Random.Range(speedMinMaxGreen.x, speedMinMaxGreen.y);
                effectDestroy = effectDestroyGreen;
                effectToBottle = effectToBottleGreen;
                break;
            case "yellow_glow":
                typeGlow = "yellow";
                speed = Random.Range(speedMinMaxYellow.x, speedMinMaxYellow.y);
                effectDestroy = effectDestroyYellow;
                effectToBottle = effectToBottleYellow;
                break;
        }
        foreach (var i in waypoints)
        {
            if (i.typePoint == TypeLink.freePointEvent)
            {
                if (i.eventPoint == "bottle")
                {
                    // Index 1 is the colour entry and index 0 the radius, matching the order in
                    // which GetProperty builds the bottle properties.
                    if (i.property[1].str == typeGlow)
                    {
                        bottle = i;
                    }
                }
                else if (i.eventPoint == "respawn")
                {
                    respawnPoint.Add(i);
                }
            }
        }
        // A faster glowworm gets a smaller turn value, e.g. angleSpeed 30 and speed 150 give 30 /
        // 1.5 = 20.
        rotateSpeed = angleSpeed / (speed * 0.01f);
        radiusPoint = smoothPath;
        mTransf = transform;
        if (!respawn)
        {
            // Normal spawn: the start node comes from RandomRespawnAny, its first link becomes the
            // target, and that target is marked taken.
            lastNode = RandomRespawnAny(waypoints.Count / 2);
            nextNode = waypoints[lastNode].linkPoint[0];
            waypoints[nextNode].free = false;
        }
        else
        {
            // Respawn case: the target is the nearest free, linked, non-event node closer than
            // 1000 units to the position RespawnNextGlow already set. If no node qualifies, both
            // indices stay at waypoints.Count / 2.
            float minDist2 = 1000;
            nextNode = waypoints.Count / 2;
            lastNode = nextNode;
            float dist;
            for (int i = 0; i < waypoints.Count; i++)
            {
                if (waypoints[i] != null && waypoints[i].free && waypoints[i].linkPoint.Count > 0 && waypoints[i].typePoint != TypeLink.pointEvent && waypoints[i].typePoint != TypeLink.freePointEvent)
                {
                    dist = Vector3.Distance(waypoints[i].position, mTransf.position);
                    if (dist < minDist2)
                    {
                        minDist2 = dist;
                        nextNode = i;
                    }
                }
            }
        }
        mTransf.LookAt(waypoints[nextNode].position);
        // Example: an inspector offset of (2, 0, 4) gives x in [-2, 2], y = 0 and z in [-4, 4].
        offset = new Vector3(Random.Range(-offset.x, offset.x), Random.Range(-offset.y, offset.y), Random.Range(-offset.z, offset.z));
        if (!respawn)
        {
            // Only in a normal spawn is the glowworm teleported to its start node; a respawned one
            // keeps its respawn-point position.
            mTransf.position = waypoints[lastNode].position;
            mTransf.position = new Vector3(mTransf.position.x, mTransf.position.y, mTransf.position.z) - offset;
        }
        main = Camera.mainCamera.GetComponent<MainGlowworm>();
        StartCoroutine("LogicAI");

    }

    private IEnumerator LogicAI()
    {

        while (true)
        {
            // A zero vector from GetPosMouse is treated as no mouse input.
            if (main.GetPosMouse != Vector3.zero)
            {
                if (distanceToMouse > Vector3.Distance(mTransf.position, main.GetPosMouse))
                {
                    Vector3 posMouse = main.GetPosMouse;
                    // The result comes back through the ref arguments, which rewrite nextNode,
                    // lastNode and speedAdd; the bool return is not used.
                    MouseEffect(ref nextNode, ref lastNode, offset, ref speedAdd, distanceToMouse, posMouse, mTransf.position, radiusPoint);
                }
                else
                {
                    speedAdd = 1f;
                }
            }
            else
            {
                speedAdd = 1f;
            }

            // Arrival is measured against the same offset-shifted position used for steering, and
            // is skipped while fleeing so MouseEffect alone picks nodes.
            if (speedAdd == 1f && Vector3.Distance(mTransf.position, waypoints[nextNode].position - offset) < radiusPoint)
            {
                int waypoint = 0;
                if (waypoints[nextNode].linkPoint.Count > 0)
                {
                    waypoint = RandomNextWaypoint(nextNode, lastNode);


                    if (waypoint == nextNode)
                    {
                        t = 0;
                    }
                    else
                    {
                        lastNode = nextNode;
                        nextNode = waypoint;
                        t = 0;
                    }
                }
            }
            if (speedAdd == 1f)
            {
                RotateLook(mTransf, nextNode, rotateSpeed, ref t, offset);
            }
            else
            {
                // The turn rate while fleeing is rotateSpeed * 0.1 / (speed * 0.01), e.g. 20 * 0.1
                // / 1.5 ≈ 1.33 for speed 150.
                RotateLook(mTransf, nextNode, rotateSpeed * 0.1f / (speed * 0.01f), ref t, offset);
            }
            // Normally this adds 2 to speed; while fleeing with speedAdd 100 it adds 200.
            Move(mTransf, speed + speedAdd * 2);
            yield return null;

        }

    }
    /// <summary>
    /// Every 0.03 s it steps Walk around the bottle, with the bottle's radius property (index 0) as
    /// the wander range.
    /// </summary>
    private IEnumerator Bottle(Waypoint waypoint)
    {
        while (true)
        {
            Walk(waypoint.position, waypoint.property[0].arg, speed);
            yield return new WaitForSeconds(0.03f);
        }
    }
    /// <summary>
    /// Catches this glowworm. LogicAI is stopped and the target node is freed, the destroy effect
    /// spawns at the old position, and the glowworm jumps to its bottle to wander there. isBottle
    /// is set so MagicPaint skips it afterwards, and a replacement is requested.
    /// </summary>
    public void SetBottle()
    {
        StopCoroutine("LogicAI");
        waypoints[nextNode].free = true;
        GameObject obj;
        if (effectDestroy)
        {
            obj = Instantiate(effectDestroy) as GameObject;
            obj.transform.position = mTransf.position;
        }
        if (bottle != null)
        {
            mTransf.position = bottle.position;
            // Started by name, so the bottle point reaches the coroutine as its single argument.
            StartCoroutine("Bottle", bottle);
            if (effectToBottle)
            {
                obj = Instantiate(effectToBottle) as GameObject;
                obj.transform.position = bottle.position;
            }
        }
        else
            Debug.Log(" Not found bottle");
        speed = 100f;
        rotateSpeed = 0.5f;
        isBottle = true;
        RespawnNextGlow();
    }
    private void RespawnNextGlow()
    {
        // An empty string from main means no replacement is spawned.
        string tag = main.GetTypeGlow(this.gameObject.tag);
        GameObject obj = null;
        if (tag != string.Empty)
        {

            foreach (var i in GetAiSystem().prefabs)
            {
                // CreateObject is called for each prefab whose model tag matches, and obj holds
                // the last one created.
                if (i.model.tag == tag)
                {
                    obj = GetAiSystem().CreateObject(i);
                }
            }
            if (obj != null && respawnPoint.Count > 0)
            {
                Waypoint point = respawnPoint[Random.Range(0, respawnPoint.Count)];

                obj.transform.position = point.position;
                GlowwormAI respawn = obj.GetComponent<GlowwormAI>();
                // This is set before the new object's Start has run, so Start takes the
                // nearest-node branch and keeps the respawn position.
                respawn.respawn = true;
                main.SetGlow = respawn;
            }
        }
    }
    /// <summary>
    /// Compares the shifted next node's distance to the glowworm with its distance to the mouse. If
    /// the glowworm is nearer, it keeps that target, or once within radiusNode lets FarWaypoint
    /// choose. Otherwise it turns back by swapping the two nodes and their free flags. speedAdd =
    /// distToBear / distance to mouse * 50, e.g. 100 / 50 * 50 = 100. It is only called inside
    /// distToBear, so speedAdd is above 50. Every path returns true.
    /// </summary>
    private bool MouseEffect(ref int nextNode, ref int lastNode, Vector3 offset, ref float speedAdd, float distToBear, Vector3 posBear, Vector3 mePos, float radiusNode)
    {
        float dist;
        Vector3 formToNode = waypoints[nextNode].position - offset;
        dist = Vector3.Distance(formToNode, posBear);
        bool vector = false;
        if (Vector3.Distance(formToNode, mePos) < dist)
        {
            if (Vector3.Distance(formToNode, mePos) < radiusNode)
            {
                vector = FarWaypoint(nextNode, ref nextNode, ref lastNode, offset, posBear);
            }
            else
            {
                vector = true;
            }
        }
        else
        {
            int b = lastNode;
            lastNode = nextNode;
            waypoints[nextNode].free = true;
            nextNode = b;
            waypoints[nextNode].free = false;

            vector = true;
            t = 0;
        }
        speedAdd = (distToBear / Vector3.Distance(mePos, posBear)) * 50;
        return vector;
    }
    /// <summary>
    /// Chooses the neighbour of nextNode that lies farthest from the mouse, counting only
    /// neighbours more than 1 unit away. If none qualifies, including when there are no links, it
    /// heads back to lastNode. Both paths free the node being left, claim the new one, reset t and
    /// return true.
    /// </summary>
    private bool FarWaypoint(int waypoint, ref int nextNode, ref int lastNode, Vector3 offset, Vector3 posMouse)
    {
        float dist2Max = 1.0f;
        float dist;
        int numb = waypoint;
        foreach (int i in waypoints[nextNode].linkPoint)
        {
            dist = Vector3.Distance(waypoints[i].position - offset, posMouse);
            if (dist > dist2Max)
            {
                dist2Max = dist;
                numb = i;
            }
        }
        if (numb != waypoint)
        {
            lastNode = waypoint;
            waypoints[waypoint].free = true;
            nextNode = numb;
            waypoints[nextNode].free = false;
            t = 0;
            return true;
        }
        else
        {
            nextNode = lastNode;
            lastNode = waypoint;
            waypoints[waypoint].free = true;
            waypoints[nextNode].free = false;
            t = 0;
            return true;
        }
    }
    /// <summary>
    /// A zero vector means no wander target has been picked yet.
    /// </summary>
    private Vector3 walkToPoint = Vector3.zero;
    private void Walk(Vector3 point, float radius, float speed)
    {
        float distToWalk = Vector3.Distance(mTransf.position, walkToPoint);
        // Picks a new random target in a square of half-width radius around point on x and z, with
        // y unchanged, once within 30% of radius of the current one, e.g. closer than 1.5 for
        // radius 5.
        if (distToWalk < radius * 0.3f || walkToPoint == Vector3.zero)
        {
            walkToPoint = new Vector3(point.x + Random.Range(-radius, radius), point.y, point.z + Random.Range(-radius, radius));
            t = 0f;
            distToWalk = Vector3.Distance(mTransf.position, walkToPoint);
        }

        RotateLook(mTransf, walkToPoint, rotateSpeed * 0.1f, ref t);
        Move(mTransf, speed);
    }

    public bool IsBottle { get { return isBottle; } }
    public Transform Transf { get { return mTransf; } set { mTransf = value; } }
    public bool Respawn { set { respawn = value; } }
    /// <summary>
    /// Frees both nodes so other glowworms can claim them, then destroys the game object.
    /// </summary>
    public override void Destroy()
    {
        waypoints[lastNode].free = true;
        waypoints[nextNode].free = true;
        Destroy(this.gameObject);
    }
    /// <summary>
    /// Copies the tunable settings from another instance. It only affects the speed range and
    /// offset if called before Start, because Start reads them and then randomises offset.
    /// </summary>
    public void SetParametrs(GlowwormAI param)
    {
        smoothPath = param.smoothPath;
        offset = param.offset;
        angleSpeed = param.angleSpeed;
        distanceToMouse = param.distanceToMouse;
        speedMinMaxBlue = param.speedMinMaxBlue;
        speedMinMaxRed = param.speedMinMaxRed;
        speedMinMaxYellow = param.speedMinMaxYellow;
        speedMinMaxGreen = param.speedMinMaxGreen;
        effectToBottleBlue = param.effectToBottleBlue;
        effectToBottleRed = param.effectToBottleRed;
        effectToBottleYellow = param.effectToBottleYellow;
        effectToBottleGreen = param.effectToBottleGreen;
        effectDestroyBlue = param.effectDestroyBlue;
        effectDestroyRed = param.effectDestroyRed;
        effectDestroyYellow = param.effectDestroyYellow;
        effectDestroyGreen = param.effectDestroyGreen;

    }
    /// <summary>
    /// Returns a new list, so callers cannot change the state array.
    /// </summary>
    public override List<string> GetState()
    {
        List<string> list = new List<string>();
        list.AddRange(state);
        return list;
    }
    /// <summary>
    /// Returns default event properties for a state name, or null for an unknown one. The bottle
    /// list must keep radius at index 0 and colour at index 1, because Bottle and Start read those
    /// indices.
    /// </summary>
    public override List<PropertyEvent> GetProperty(string valueState)
    {

        List<PropertyEvent> list = new List<PropertyEvent>();
        if (valueState == state[0])
        {
            list.Add(new PropertyEvent("Radius", 5f));
            list.Add(new PropertyEvent("BlueOrGreenOrYellowOrRed", "red"));
            return list;
        }
        else if (valueState == state[1])
        {
            list.Add(new PropertyEvent("Radius", 5f));
            return list;
        }
        return null;
    }
    public override string[] GetSupportLink()
    {
        return supportPoint;
    }
}
