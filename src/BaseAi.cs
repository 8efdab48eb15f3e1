using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class is inherited objects AI
/// </summary>
public abstract class BaseAI: MonoBehaviour
{
    /// <summary>
    /// System travel points
    /// </summary>
    private AISystem aiSystem;
    /// <summary>
    /// Position the object close to the camera
    /// </summary>
    protected Vector3 posCulling;
    /// <summary>
    /// The distance of the object to the camera
    /// </summary>
    protected float distanceToCamera;
    //Distance from the next waypoint to the bear
    private float nextWaypoint;
    //Distance from the last waypoint to the bear
    private float lastWaypoint;
    //Keeps the chosen direction until the waypoint is reached
    private bool lockup;
    /// <summary>
    /// Array of waypoints
    /// </summary>
    protected List<Waypoint> waypoints = new List<Waypoint>();
    //Array based on the Animation List
    [Serializable]
    public sealed class Animations
    {
        public string name;								//Animation name
        public float speed;								//Animation speed
        public int priority;							//Priority of the animation
        
    }

    //Array based on Animation AnimationsList with the minimum and maximum speed
    [Serializable]
    public class AnimationsMinMax
    {
        public string name;							//Animation name
        public Vector2 speedMinMax;						//Speed Vector <minimum, maximum>
        public int count;                                //Returns the number of the animation
        public int priority;							//Priority of the animation
    }



    //Get the list of states the object reacts to
    public abstract List<string> GetState();                 //Получить список реагирования на различные события			

    //Additional information on the objects
    public abstract List<PropertyEvent> GetProperty(string valueState);

    //List of additional events
    public abstract string[] GetSupportLink();

    public abstract void Destroy();

    //Class constructor
    protected BaseAI() { }

    //Set the system of travel points
    public void SetWaypoints(AISystem system)
    {
        waypoints = system.waypoints;
        aiSystem = system;
    }
    //Set the distance to the camera
    protected void SetDistanceToCamera(float distance)
    {
        distanceToCamera = distance;
    }

    //Get the parameters from the system of travel points
    protected List<Waypoint> Waypoints
    {
        get
        {
            return aiSystem.waypoints;
        }
        set
        {
            aiSystem.waypoints = value;
        }
    }

    //Gets a list of used as the respawn point
    protected List<int> GetRespawnPoint()
    {
        return aiSystem.respawnPoint;
    }

    //Gets all info from the system of travel points
    protected AISystem GetAiSystem()
    {
        return aiSystem;
    }

    //Random respawn AI and adding a point respawn in the list
    protected int RandomRespawn(int lastNode)
    {
        int tempNode = 0;
        // Loops while the candidate is taken or unusable; the first pass tests the caller's
        // lastNode before any random pick, so a valid start point is kept as is.
        while (CheckWaypoint(lastNode))
        {

            // Random.Range with int arguments excludes the maximum, so the index is always
            // 0..Count-1.
            lastNode = UnityEngine.Random.Range(0, waypoints.Count);
            tempNode++;

            //Check the passage in the cycle
            if (waypoints.Count <= GetRespawnPoint().Count) break;
            //Check errors
            if (tempNode >= waypoints.Count) break;
        }
        // The chosen node is recorded even when the loop gave up, so it can be a point already in
        // the respawn list.
        SetRespawnPoint(lastNode);
        return lastNode;
    }

    //Random respawn
    protected int RandomRespawnAny(int lastNode)
    {
        // Returns the first free point whose first linked point is also free, scanning from index
        // 0; falls back to lastNode when none qualifies.
        for (int i = 0; i < waypoints.Count; i++)
        {
            if (waypoints[i].free && waypoints[i].linkPoint.Count > 0 && waypoints[waypoints[i].linkPoint[0]].free)
            {

                return i;
            }
        }
        return lastNode;
    }
    //Check the points respawn
    private bool CheckWaypoint(int lastNode)
    {
        //If busy chosen point, adjacent points or a points motion event
        if (GetRespawnPoint().Contains(lastNode) || !waypoints[lastNode].free ||
            waypoints[lastNode].linkPoint.Count == 0 || !waypoints[waypoints[lastNode].linkPoint[0]].free ||
            GetRespawnPoint().Contains(waypoints[lastNode].linkPoint[0]) ||
            waypoints[lastNode].typePoint == TypeLink.pointEvent ||
            waypoints[lastNode].typePoint == TypeLink.freePointEvent) return true;
        //Free point - return false
        else return false;
    }

    //Set respawn
    protected void SetRespawnPoint(int value)
    {
        // The list is never pruned here, so every respawn point stays reserved until other code
        // removes it.
        aiSystem.respawnPoint.Add(value);
    }

    //Check for animation
    protected bool CheckAnimation(string[] arg)
    {
        // An empty array or any empty name counts as no animation set.
        if (arg.Length == 0) return false;
        for (int i = 0; i < arg.Length; i++)
        {
            if (arg[i] == string.Empty) return false;
        }
        return true;
    }
    //Random point among nearby points
    protected int RandomNextWaypointAny(int nextNode, int lastNode)
    {
        List<int> massWaypoint = new List<int>();       //Create an local array
        int linkWaypoint = nextNode;					//Temp the current point
        //Filling local array nearby points
        foreach (int i in waypoints[nextNode].linkPoint)
        {
            if (i != lastNode) massWaypoint.Add(i);
        }

        //If the array is empty back to the previous point
        if (massWaypoint.Count == 0)
        {
            // With no other neighbour the object turns back: the previous point is claimed and the
            // one being left is released.
            waypoints[lastNode].free = false;
            waypoints[nextNode].free = true;
            return lastNode;
        }
        //Random travel point of nearby
        linkWaypoint = massWaypoint[UnityEngine.Random.Range(0, massWaypoint.Count)];
        waypoints[nextNode].free = true;
        waypoints[linkWaypoint].free = false;
        return linkWaypoint;   //Return link point
    }
    //Random waypoints outside zLine and with check busy point directly
    protected int RandomNextWaypoint(int nextNode, int lastNode, float zLine, float busyRadius, GameObject me)
    {
        List<int> massWaypoint = new List<int>();       //Create an local array
        int linkWaypoint = nextNode;					//Temp the current point
        //Filling local array nearby points
        foreach (int i in waypoints[nextNode].linkPoint)
        {
            if (waypoints[i].free && i != lastNode) massWaypoint.Add(i);
        }

        //Если массив пустой иди к предыдущей точке
        if (massWaypoint.Count == 0)
        {
            //Check the previous point
            if (waypoints[lastNode].free)
            {
                linkWaypoint = lastNode;
                waypoints[linkWaypoint].free = false;
                waypoints[nextNode].free = true;
            }
            return linkWaypoint;
        }
        else
        {
            // This releases nextNode, the point being left, before the new pick is claimed.
            waypoints[linkWaypoint].free = true;
        }
        //Random travel point of nearby
        linkWaypoint = massWaypoint[UnityEngine.Random.Range(0, massWaypoint.Count)];

        // Busy returns true when no other object is within busyRadius of the point, so this branch
        // is the free case.
        if (Busy(linkWaypoint, busyRadius, me))
        {
            //Point above line Z then return the point under Z
            if (zLine != 0 && waypoints[linkWaypoint].position.z > zLine)
            {
                //Переберем точки
                foreach (int points in massWaypoint)
                {
                    // Keeps the lowest-z point seen so far, so the result is the lowest candidate
                    // on the z axis; a zLine of 0 turns this off.
                    if (waypoints[points].position.z < waypoints[linkWaypoint].position.z) linkWaypoint = points;
                }
            }
            waypoints[linkWaypoint].free = false;
        }
        else
        {
            // Another object sits near the picked point, so the object stays on nextNode and
            // claims it again.
            linkWaypoint = nextNode;
            waypoints[linkWaypoint].free = false;
            return linkWaypoint;
        }
        return linkWaypoint;   //Return link point
    }
    //Check the point to the radius of other objects
    private bool Busy(int node, float radius, GameObject me)
    {
        // The object passed as me is skipped so it never blocks its own target; null entries are
        // ignored.
        foreach (GameObject i in aiSystem.GetListObjects)
        {
            if (i != null)
                if (me != i && Vector3.Distance(i.transform.position, waypoints[node].position) < radius) return false;
        }
        return true;
    }
    //Random point
    protected int RandomNextWaypoint(int nextNode, int lastNode)
    {
        List<int> massWaypoint = new List<int>();       //Create an local array
        int linkWaypoint = nextNode;					//Temp the current point
        //Filling local array nearby points
        foreach (int i in waypoints[nextNode].linkPoint)
        {
            if (waypoints[i].free && i != lastNode) massWaypoint.Add(i);
        }

        //If the array is empty back to the previous point
        if (massWaypoint.Count == 0)
        {
            //Check the previous point
            if (waypoints[lastNode].free)
            {
                linkWaypoint = lastNode;
                waypoints[linkWaypoint].free = false;
                waypoints[nextNode].free = true;
            }
            return linkWaypoint;
        }
        else
        {
            // Releases the point being left; the random neighbour is claimed below.
            waypoints[linkWaypoint].free = true;
        }
        linkWaypoint = massWaypoint[UnityEngine.Random.Range(0, massWaypoint.Count)];
        waypoints[linkWaypoint].free = false;
        return linkWaypoint;   //Return link point
    }
    //Random point with filter
    protected int RandomNextWaypoint(int nextNode, int lastNode, TypeLink excludeSerch)
    {
        List<int> massWaypoint = new List<int>();       //Create an local array
        int linkWaypoint = nextNode;					//Temp the current point
        //Filling local array nearby points
        foreach (int i in waypoints[nextNode].linkPoint)
        {
            // Points of the excluded link type are never candidates, nor are taken points or the
            // one just left.
            if (excludeSerch != waypoints[i].typePoint && waypoints[i].free && i != lastNode) massWaypoint.Add(i);
        }

        //If the array is empty back to the previous point
        if (massWaypoint.Count == 0)
        {
            //Check the previous point
            if (waypoints[lastNode].free)
            {
                linkWaypoint = lastNode;
                waypoints[linkWaypoint].free = false;
                waypoints[nextNode].free = true;
            }
            return linkWaypoint;
        }
        else
        {
            waypoints[linkWaypoint].free = true;
        }
        linkWaypoint = massWaypoint[UnityEngine.Random.Range(0, massWaypoint.Count)];
        waypoints[linkWaypoint].free = false;
        return linkWaypoint;   //Return link point
    }

    //Random point with filter
    protected int RandomNextWaypointAny(int nextNode, int lastNode, TypeLink excludeSerch)
    {
        List<int> massWaypoint = new List<int>();       //Create an local array

        //Filling local array nearby points
        foreach (int i in waypoints[nextNode].linkPoint)
        {
            // Unlike the overload above, taken points are allowed here; only the excluded type and
            // the previous point are filtered out.
            if (excludeSerch != waypoints[i].typePoint && i != lastNode) massWaypoint.Add(i);
        }

        //Если массив пустой иди к предыдущей точке
        if (massWaypoint.Count == 0)
        {
            waypoints[lastNode].free = false;
            waypoints[nextNode].free = true;
            return lastNode;
        }
        int linkWaypoint = massWaypoint[UnityEngine.Random.Range(0, massWaypoint.Count)];
        waypoints[nextNode].free = true;
        waypoints[linkWaypoint].free = false;
        return linkWaypoint;   //Return link point
    }

    //Serch near poins
    protected int SerchWaypoint(Vector3 mePos, TypeLink nearPoint)
    {
        // Points farther than 1000 units are never chosen; when no point of the type is closer,
        // index 0 is returned.
        float distance = 1000;
        float linkDistance;
        int numberNode = 0;
        int currentTempPoint = 0;
        foreach (Waypoint i in waypoints)
        {
            if (i.typePoint == nearPoint)
            {
                linkDistance = Vector3.Distance(i.position, mePos);
                //Find distance shortest path
                if (linkDistance < distance)
                {
                    distance = linkDistance;
                    numberNode = currentTempPoint;
                }
            }
            currentTempPoint++;
        }
        return numberNode;
    }
    //Search a bear closer than the given distance
    protected Vector3 IsLookChar(Vector3 mePos, int distChar, Vector3 offset)
    {
        // Returns the first bear in list order that is within range, not the nearest; Vector3.zero
        // means no bear, so a bear standing exactly at the origin is not told apart.
        foreach (Vector3 j in BearBehaviourManager.bear_position)
        {
            //Bear is near
            if (Vector3.Distance(mePos, j) < distChar)
            {
                return j;
            }
        }
        return Vector3.zero;
    }
    //Serch Far point Char
    protected bool CharEffect(ref int nextNode, ref int lastNode, Vector3 offset, ref float speedAdd, ref float time, float distChar, Vector3 posBear, Vector3 mePos, float radiusNode)
    {
        // Waypoint positions are compared after subtracting offset, the same shift the RotateLook
        // and Move overloads apply.
        Vector3 tempNext = waypoints[nextNode].position - offset;
        Vector3 tempLast = waypoints[lastNode].position - offset;
        nextWaypoint = Vector3.Distance(tempNext, posBear);
        lastWaypoint = Vector3.Distance(tempLast, posBear);
        //Point to point the runway goes away from Bear
        bool returnResult = false;
        // lockup keeps the object heading to its current target after a reversal until that point
        // is reached, so it does not flip back and forth every frame.
        if (nextWaypoint > lastWaypoint || lockup)
        {
            //Move to the point to the player
            if (Vector3.Distance(tempNext, mePos) < nextWaypoint || lockup)
            {
                //Move to the point wheel
                if (Vector3.Distance(tempNext, mePos) < radiusNode)
                {
                    //Reset lockup
                    lockup = false;
                    //Serch waypoint farthest from the bear
                    returnResult = FarWaypoint(nextNode, ref nextNode, ref lastNode, offset, posBear, ref time);
                }
                else returnResult = true;
            }
            //Move off point in the opposite edge
            else if (waypoints[lastNode].free)
            {
                //Set lockup point
                lockup = true;
                int tempNode = lastNode;
                //Swap
                lastNode = nextNode;
                // The point being left is released before the reversed target is claimed.
                waypoints[nextNode].free = true;
                nextNode = tempNode;
                waypoints[nextNode].free = false;
                //Lose time
                time = 0.0f;
                returnResult = true;
            }
        }
        //Move on point to the opposite edge
        else if (waypoints[lastNode].free)
        {
            //Set lockup point
            lockup = true;
            int tempNode = lastNode;
            //Swap
            lastNode = nextNode;
            waypoints[nextNode].free = true;
            nextNode = tempNode;
            waypoints[nextNode].free = false;
            //Lose time
            time = 0.0f;
            returnResult = true;
        }
        //Acceleration NPC with the approximation Bear  
        speedAdd = distChar / Vector3.Distance(mePos, posBear) * 50;
        return returnResult;
    }
    //Check the next point, in order to find the farthest point from the character
    private bool FarWaypoint(int waypoint, ref int nextNode, ref int lastNode, Vector3 offset, Vector3 posChar, ref float time)
    {
        // Starts at 1, so linked points within one unit of the bear are never chosen.
        float mDistance = 1;
        float pointDistance;
        int temp_num = waypoint;
        foreach (int link_point in waypoints[waypoint].linkPoint)
        {
            //Ignore points and dynamically occupied event points
            if (waypoints[link_point].free || waypoints[link_point].typePoint == TypeLink.pointEvent || waypoints[link_point].typePoint == TypeLink.freePointEvent)
            {
                pointDistance = Vector3.Distance(waypoints[link_point].position - offset, posChar);
                //Check the removal of the character
                if (pointDistance > mDistance)
                {
                    mDistance = pointDistance;
                    temp_num = link_point;
                }
            }
        }
        //If in the way there is a point away from the character
        if (temp_num != waypoint)
        {
            // The reached point becomes lastNode and is released; the farthest neighbour is
            // claimed.
            lastNode = waypoint;
            waypoints[waypoint].free = true;

            nextNode = temp_num;
            waypoints[nextNode].free = false;

            time = 0.0f;
            return true;

        }
        //If in the way there is only a way to come back
        else if (waypoints[lastNode].free)
        {
            // No neighbour leads away, so the object heads back along the point it came from.
            nextNode = lastNode;
            lastNode = waypoint;
            waypoints[waypoint].free = true;
            waypoints[nextNode].free = false;

            time = 0.0f;
            return true;
        }
        //Check the way
        return false;
    }

    //This function blends the animation
    protected bool Weight(Animation anim, AnimationState fadeAnim, bool _add, float _blend_time)
    {
        bool return_result = false;	//Действие не закончено
        // Fading out a layer that already has zero weight is reported as finished at once.
        if (!_add && fadeAnim.weight == 0) return true;		//If the instance zero - pass 
        // The blend time is turned into a rate: 0.5 s gives 2 weight units per second, so a full
        // fade takes half a second.
        _blend_time = 1 / _blend_time;                      //Calculate how quickly the animation turns on and off

        if (_add)
        {
            fadeAnim.weight += _blend_time * Time.deltaTime; //Включим
            // Weight is clamped to the 0..1 range animation blending expects.
            if (fadeAnim.weight > 1)
                fadeAnim.weight = 1;						//Если вес анимаций больше 1, то ставим вес анимации на место в 1

            if (!anim.IsPlaying(fadeAnim.name))				//Если анимация не воспроизводится,
            {
                if (fadeAnim.weight < 1)					//Если вес анимаций меньше 1
                    anim.Blend(fadeAnim.name, fadeAnim.weight);
                else										//Данный анимный слой выключен
                    return_result = true;
            }
        }
        else if (anim.IsPlaying(fadeAnim.name))				//Выключим
        {
            fadeAnim.weight -= _blend_time * Time.deltaTime; //Мы на мгновение устанавливаем вес анимаций
            if (fadeAnim.weight < 0)							//Если вес анимаций меньше 0, то ставим вес анимации на место в 0
            {
                // The layer is stopped only after its weight reaches zero, so it fades out rather
                // than cutting off.
                fadeAnim.weight = 0;
                anim.Stop(fadeAnim.name);					//Если анимация не воспроизводится
                return_result = true;						//Данный анимный слой выключен
            }
        }
        else return_result = true;							//Данный анимный слой выключен
        return return_result;
    }

    //The smooth rotation of the object to the point
    protected void RotateLook(Transform mTransf, int nextNode, float rotateSpeed, ref float time)
    {
        Quaternion dir = Quaternion.LookRotation(waypoints[nextNode].position - mTransf.position);
        // time is a Lerp factor that grows each frame and is kept by the caller; once it reaches 1
        // the object faces the target exactly. The caller resets it to 0 for a new turn.
        time = time + Time.deltaTime / (rotateSpeed * 50);
        mTransf.rotation = Quaternion.Lerp(mTransf.rotation, dir, time);
    }

    //The smooth rotation of the object point 
    protected void RotateLook(Transform mTransf, Vector3 toPos, float rotateSpeed, ref float time)
    {
        Quaternion dir = Quaternion.LookRotation(toPos - mTransf.position);
        time = time + Time.deltaTime / (rotateSpeed * 50);
        mTransf.rotation = Quaternion.Lerp(mTransf.rotation, dir, time);
    }

    //The smooth rotation of the object with the offset
    protected void RotateLook(Transform mTransf, Vector3 toPos, float rotateSpeed, ref float time, Vector3 offset)
    {
        Quaternion dir = Quaternion.LookRotation(toPos - offset - mTransf.position);
        time = time + Time.deltaTime / (rotateSpeed * 50);
        mTransf.rotation = Quaternion.Lerp(mTransf.rotation, dir, time);
    }

    //The smooth rotation of the object to the point
    protected void RotateLook(Transform mTransf, int nextNode, float rotateSpeed, ref float time, Vector3 offset)
    {
        Vector3 lookAt = waypoints[nextNode].position - offset - mTransf.position;
        // LookRotation of a zero vector gives no usable direction, so the turn is skipped when the
        // object is already on the point.
        if (lookAt != Vector3.zero)
        {
            Quaternion dir = Quaternion.LookRotation(lookAt);
            time = time + Time.deltaTime / (rotateSpeed * 50);
            mTransf.rotation = Quaternion.Lerp(mTransf.rotation, dir, time);
        }
    }

    //The smooth rotation of the object to the point
    protected float RotateLookFade(Transform mTransf, int nextNode, float rotateSpeed, ref float time, Vector3 offset)
    {
        Quaternion dir = Quaternion.LookRotation(waypoints[nextNode].position - offset - mTransf.position);

        //Turning Check
        if (time < 0.5f) rotateSpeed = rotateSpeed / (time + 0.02f);
        if (time > 0.5f) rotateSpeed = rotateSpeed / Mathf.Abs((time + 0.02f) - 1);

        // At exactly 0.5 neither branch runs and the unscaled speed is used.
        time = time + Time.deltaTime / (rotateSpeed);
        mTransf.rotation = Quaternion.Lerp(mTransf.rotation, dir, time);
        return time;
    }

    //The smooth rotation of the object to the point
    protected float RotateLookFade(Transform mTransf, int nextNode, float rotateSpeed, ref float time)
    {
        Quaternion dir = Quaternion.LookRotation(waypoints[nextNode].position - mTransf.position);

        //Turning Check
        if (time < 0.5f) rotateSpeed = rotateSpeed / (time + 0.02f);
        if (time > 0.5f) rotateSpeed = rotateSpeed / Mathf.Abs((time + 0.02f) - 1);

        time = time + Time.deltaTime / (rotateSpeed);
        mTransf.rotation = Quaternion.Lerp(mTransf.rotation, dir, time);
        return time;
    }

    //Smoothly rotate the object in the plane of XZ
    protected void RotateLookFadeAxesXZ(Transform mTransf, int nextNode, float rotateSpeed, ref float time, Vector3 offset)
    {
        Vector3 toPosLookAt = new Vector3(waypoints[nextNode].position.x, 0, waypoints[nextNode].position.z);
        Vector3 mTransfLookAt = new Vector3(mTransf.position.x, 0, mTransf.position.z);
        // The vertical offset is cleared too, so the turn stays only about the vertical axis.
        offset.y = 0;
        Quaternion dir = Quaternion.LookRotation(toPosLookAt - offset - mTransfLookAt);

        //Естественная поворотливость
        if (time < 0.5f) rotateSpeed = rotateSpeed / (time + 0.02f);
        if (time > 0.5f) rotateSpeed = rotateSpeed / Mathf.Abs((time + 0.02f) - 1);

        time = time + Time.deltaTime / (rotateSpeed);
        mTransf.rotation = Quaternion.Lerp(mTransf.rotation, dir, time);
    }

    //The run toward the waypoint
    protected void Move(Transform mTransf, float speed)
    {
        mTransf.Translate(Vector3.forward * (Time.deltaTime * speed), Space.Self);
    }

    //The run toward the waypoint
    protected void Move(Transform mTransf, float speed, Vector3 nextPoint, Vector3 offset)
    {
        Vector3 v = Vector3.Normalize(nextPoint - offset - mTransf.position);
        // Moves forward in local space and follows the target's height through v.y, so the facing
        // direction is set by RotateLook.
        mTransf.Translate(new Vector3(0, v.y, 1) * (Time.deltaTime * speed), Space.Self);
    }

    //The run toward the point
    protected void Move(Transform mTransf, float speed, Vector3 toMove)
    {
        mTransf.Translate(new Vector3(0, toMove.y, 1) * (Time.deltaTime * speed), Space.Self);
    }

    //The run toward the point
    protected void MoveXYZ(Transform mTransf, float speed, Vector3 toMove)
    {
        mTransf.Translate(Vector3.Normalize(toMove - mTransf.position) * (Time.deltaTime * speed), Space.World);
    }

    //Jump
    protected bool MoveJump(Transform mTransf, Animation anim, string nameAnim, float speed, float lenghtJump, float lagTime, ref float lastTime, ref float jumpTime, Vector3 toMove)
    {
        //The run for jump
        if (Time.time > jumpTime)
        {
            if (!anim.IsPlaying(nameAnim) && Time.time - lastTime > lagTime)
            {
                // Clip speed is scaled so the clip lasts exactly the jump time: a 1 s clip with
                // lenghtJump 4 and speed 2 plays at 1 / (4 / 2) = 0.5.
                anim[nameAnim].speed = anim[nameAnim].length / (lenghtJump / speed);
                anim.CrossFade(nameAnim, 0.25f);
                jumpTime = Time.time + (lenghtJump / speed);
                return true;
            }
            return false;
        }

        Vector3 v = Vector3.Normalize(toMove);
        v = new Vector3(Vector3.forward.x, v.y, Vector3.forward.z);
        // Forward step scaled by speed * 200 * lenghtJump per second, with height taken from
        // toMove.
        mTransf.Translate(v * (Time.deltaTime * (speed * 200 * lenghtJump)), Space.Self);

        lastTime = Time.time;
        return true;
    }

    //Jump без смещения анимации
    protected bool MoveJumpPlay(Transform mTransf, Animation anim, string nameAnim, float speed, float lenghtJump, float lagTime, ref float lastTime, ref float jumpTime, Vector3 toMove)
    {
        //The run for jump
        if (Time.time > jumpTime)
        {
            if (!anim.IsPlaying(nameAnim) && Time.time - lastTime > lagTime)
            {
                anim[nameAnim].speed = anim[nameAnim].length / (lenghtJump / speed);
                anim.Play(nameAnim);
                jumpTime = Time.time + (lenghtJump / speed);
                return true;
            }
            return false;
        }

        Vector3 v = Vector3.Normalize(toMove);
        v = new Vector3(Vector3.forward.x, v.y, Vector3.forward.z);
        // Same as MoveJump but with a factor of 4 instead of 200 and a Play instead of a
        // cross-fade.
        mTransf.Translate(v * (Time.deltaTime * (speed * 4 * lenghtJump)), Space.Self);

        lastTime = Time.time;
        return true;
    }

    //Random animation
    protected string RandomAnimationQueued(Animation anim, string[] arg, float timeFadeAnimation)
    {
        string temp = arg[UnityEngine.Random.Range(0, arg.Length)];
        anim.CrossFadeQueued(temp, timeFadeAnimation, QueueMode.PlayNow);
        return temp;
    }

    //Random animation
    protected string RandomAnimation(Animation anim, string[] arg)
    {
        string temp = arg[UnityEngine.Random.Range(0, arg.Length)];
        anim.CrossFade(temp, 0.2f);
        return temp;
    }

    //Animation selection with randomized speed and return counter
    protected string RandomAnimationQueued(Animation anim, Animations[] arg, float speedRun, float timeFadeAnimation, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        // speedRun 10 leaves the clip's speed unchanged; 20 doubles it.
        anim[temp].speed = arg[num].speed * (speedRun * 0.1f);
        // A clip that is already playing is not restarted, but its speed is still updated.
        if (!anim.IsPlaying(temp)) anim.CrossFadeQueued(temp, timeFadeAnimation, QueueMode.PlayNow);
        return temp;
    }

    //Animation selection with randomized speed and return counter
    protected string RandomAnimationQueued(Animation anim, Animations[] arg, float speedRun, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        anim[temp].speed = arg[num].speed * (speedRun * 0.1f);
        if (!anim.IsPlaying(temp)) anim.Play(temp, AnimationPlayMode.Queue);
        return temp;
    }


    //Animation selection with randomized speed and return counter
    protected string RandomAnimation(Animation anim, Animations[] arg, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        anim[temp].speed = arg[num].speed;
        anim.Play(temp);
        return temp;
    }

    //Animation selection with randomized speed and return counter
    protected string RandomAnimation(Animation anim, Animations[] arg, float timeFadeAnimation, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        anim[temp].speed = arg[num].speed;
        anim.CrossFade(temp, timeFadeAnimation);
        return temp;
    }

    //Animation selection with randomized speed and return counter
    protected string RandomAnimation(Animation anim, Animations[] arg, float speedRun, float timeFadeAnimation, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        anim[temp].speed = arg[num].speed * (speedRun * 0.1f);
        anim.CrossFade(temp, timeFadeAnimation);
        return temp;
    }

    //Animation selection with randomized speed and return counter
    protected string RandomAnimationWieght(Animation anim, Animations[] arg, float speedRun, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        // Only the speed is set; playing the clip and blending its weight are left to the caller.
        anim[temp].speed = arg[num].speed * (speedRun * 0.1f);

        return temp;
    }


    //Animation selection with randomized speed and return counter
    protected string RandomAnimationQueued(Animation anim, AnimationsMinMax[] arg, float speedRun, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        // Random.Range with float arguments includes both ends of the min..max range.
        anim[temp].speed = UnityEngine.Random.Range(arg[num].speedMinMax.x, arg[num].speedMinMax.y) * (speedRun * 0.1f);
        if (!anim.IsPlaying(temp)) anim.Play(temp, AnimationPlayMode.Queue);
        return temp;
    }


    //Animation selection with randomized speed and return counter
    protected string RandomAnimationQueued(Animation anim, AnimationsMinMax[] arg, float speedRun, float timeFadeAnimation, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        anim[temp].speed = UnityEngine.Random.Range(arg[num].speedMinMax.x, arg[num].speedMinMax.y) * (speedRun * 0.1f);
        if (!anim.IsPlaying(temp)) anim.CrossFadeQueued(temp, timeFadeAnimation, QueueMode.PlayNow);
        return temp;
    }

    //Animation selection with randomized speed
    protected string RandomAnimation(Animation anim, AnimationsMinMax[] arg, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        anim[temp].speed = UnityEngine.Random.Range(arg[num].speedMinMax.x, arg[num].speedMinMax.y);
        anim.Play(temp);
        return temp;
    }

    //Animation selection with randomized speed і плавным переходом
    protected string RandomAnimation(Animation anim, AnimationsMinMax[] arg, float timeFadeAnimation, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        anim[temp].speed = UnityEngine.Random.Range(arg[num].speedMinMax.x, arg[num].speedMinMax.y);
        anim.CrossFade(temp, timeFadeAnimation);
        return temp;
    }

    //Animation selection with randomized speed і плавным переходом
    protected string RandomAnimation(Animation anim, AnimationsMinMax[] arg, float speedRun, float timeFadeAnimation, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        anim[temp].speed = UnityEngine.Random.Range(arg[num].speedMinMax.x, arg[num].speedMinMax.y) * (speedRun * 0.1f);
        anim.CrossFade(temp, timeFadeAnimation);
        return temp;
    }

    //Animation selection with randomized speed
    protected string RandomAnimationWieght(Animation anim, AnimationsMinMax[] arg, ref int num)
    {
        num = UnityEngine.Random.Range(0, arg.Length);
        string temp = arg[num].name;
        anim[temp].speed = UnityEngine.Random.Range(arg[num].speedMinMax.x, arg[num].speedMinMax.y);
        return temp;
    }

    //Animation priority
    protected void PriorityAnimation(ref Animations[] anim)
    {
        List<Animations> listAnim = new List<Animations>();
        for (int i = 0; i < anim.Length; i++)
        {
            // A priority of 0 is treated as 1 and written back, so every entry appears at least
            // once.
            if (anim[i].priority == 0) anim[i].priority = 1;
            // Each entry is repeated priority times so a uniform pick becomes weighted: priorities
            // 1 and 3 give a 1 in 4 and 3 in 4 chance. A negative priority drops the entry.
            for (int j = 0; j < anim[i].priority; j++)
            {
                listAnim.Add(anim[i]);
            }
        }
        // The caller's array is replaced, so running this twice multiplies the weights again.
        anim = listAnim.ToArray();
    }

    //Animation priority with randomized speed
    protected void PriorityAnimation(ref AnimationsMinMax[] anim)
    {
        List<AnimationsMinMax> listAnim = new List<AnimationsMinMax>();
        for (int i = 0; i < anim.Length; i++)
        {
            if (anim[i].priority == 0) anim[i].priority = 1;
            for (int j = 0; j < anim[i].priority; j++)
            {
                listAnim.Add(anim[i]);
            }
        }
        anim = listAnim.ToArray();
    }
}
