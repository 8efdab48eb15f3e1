/*
 * Drives one frog along the waypoint graph it inherits from BaseAI. Start picks a spawn node,
 * creates the shadow and two ripple emitters, sets animation wrap modes and launches LogicAI,
 * which then ticks every 0.02 s while the frog is within distanceToCamera of the camera view
 * point. Each tick it may steer away from a pipe position given through Pipe, pick the next node
 * once the current one is reached, hop or swim toward it, and blend idle clips. Waypoint free
 * flags are shared: the frog claims the node it heads for and releases the one it leaves. Reaching
 * a hole or oil event node hands control to DestroyInHole or DestroyInOil, and both end by
 * destroying the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrogMiniGameAI : BaseAI
{
    /// <summary>
    /// World Y at which ripples are placed when the frog enters or leaves water.
    /// </summary>
    public float waterLevelAxesY;
    public GameObject ripples;
    /// <summary>
    /// Set in the inspector as a maximum; Start replaces it with a random value within plus or
    /// minus these X and Z, and ordinary targets are the node position minus this offset.
    /// </summary>
    public Vector3 offset;

    public string jumpAnimation;
    public string swimAnimation;
    public AnimationsMinMax holeAnimation;
    public AnimationsMinMax oilAnimation;
    public AnimationsMinMax[] idleAnimationRnd;
    public GameObject shadow;
    public GameObject effectJump;
    public string jumpSound;
    SoundControl sounds;

    /// <summary>
    /// Overwritten in Start from smoothPath, speed and lenghtJump.
    /// </summary>
    float rotateSpeed = 50f;
    float speedAdd = 1f;
    /// <summary>
    /// Distance under which a node counts as reached; Start sets it to smoothPath.
    /// </summary>
    float radiusPoint = 10f;
    /// <summary>
    /// Indices into waypoints for the node just left and the node being approached; both equal the
    /// spawn node right after Start.
    /// </summary>
    int lastNode;
    int nextNode;

    int currentIdleNumAnim = 0;

    string[] supportPoint = new string[] { "  -nLink", "  -waterLink", "  -freeLink", "  -freeLink_0000_pointEvent" };
    Transform mTransf;
    /// <summary>
    /// Interpolation value passed by ref to RotateLookFadeAxesXZ; set back to 0 whenever a new
    /// target node is taken.
    /// </summary>
    float t = 0f;

    Animation anim;
    float lastTime;
    float jumpTime;
    /// <summary>
    /// Pause handed to MoveJumpPlay, divided by speedAdd before use.
    /// </summary>
    float randomLagTime;
    bool moveJump;
    bool moveSwim;
    /// <summary>
    /// False while a cross-fade from lastIdleAnimation to currentIdleAnimation runs; LogicAI drives
    /// the fade until Weight returns true.
    /// </summary>
    bool weightIdle = true;

    /// <summary>
    /// Time.time moment before which the frog neither picks a node nor starts a move, except to
    /// finish a jump.
    /// </summary>
    float randomIdleTime;
    string lastIdleAnimation;
    string currentIdleAnimation;


    bool pipeEffect = false;
    Vector3 posPipe;

    bool isWater = false;
    /// <summary>
    /// Latched once the frog is within radiusPoint of its target; cleared when a new target is
    /// taken.
    /// </summary>
    bool trigerNode = false;
    bool isOil = false;

    bool isEffectJumpUp = false;
    bool isEffectJumpDown = false;
	/// <summary>
	/// When false, node handling and movement in LogicAI are skipped for that tick.
	/// </summary>
	bool notPath;
	
	/// <summary>
	/// rotateSpeed on land, three times it in water.
	/// </summary>
	float currentRotateSpeed;
	
    ParticleEmitter emitRipplesUp;
    ParticleEmitter emitRipplesDown;
    GameObject mShadow;
    GameObject ripplesUpInstance;
    GameObject ripplesDownInstance;

    public float smoothPath = 10f;
    public float speed = 1f;
    public float speedInWater = 0.5f;
    public float lenghtJump = 30f;
    public float kLastJump = 0.7f;

    public float lagTime = 1f;
    public float timeFadeAnimation = 0.25f;

    public int frequencyIdle = 50;

    public float borderlandZ = -4f;

    public int distanceLookPipe = 100;

    public float ripplesTimeLife = 1f;
    /// <summary>
    /// Time.time moments after which LogicAI switches the matching emitter off.
    /// </summary>
    float ripplesTimeDeathUp;
    float ripplesTimeDeathDown;

	public float angleToCamera = 25;
	
    public string toOilSound = "frogs_mud";
    public string toHoleSound = "mg_animals_to_hole";
    
    Vector3 posRipples;

    bool idle;
    /// <summary>
    /// Set when PipeEffect has reversed direction; Pipe and a successful FarWaypoint clear it.
    /// </summary>
    bool firstLast;

    string[] state = new string[] { "hole", "oil" };
    /// <summary>
    /// Units per second the frog sinks in oil.
    /// </summary>
    float speedSink = 10f;

    void Start()
    {
        sounds = FindObjectOfType(typeof(SoundControl)) as SoundControl;

        // With the defaults, 10 / (1 * 30 * 5) gives about 0.067.
        rotateSpeed = smoothPath / (speed * lenghtJump * 5f);
        radiusPoint = smoothPath;
        // Any node whose event is other than "empty" is marked not free.
        foreach (Waypoint point in waypoints)
        {
            if (point.eventPoint != "empty")
            {
                point.free = false;
            }
        }
        // The spawn node becomes both last and next node and is claimed.
        lastNode = RandomRespawn(lastNode);
        nextNode = lastNode;
        waypoints[nextNode].free = false;

        // Two instances let entry and exit ripples run independently; both start with emission off
        // and IsOil or IsWater switch them on.
        if (ripples)
        {
            ripplesUpInstance = Instantiate(ripples) as GameObject;
            ripplesUpInstance.transform.parent = GetAiSystem().gameObject.transform;
            if (ripplesUpInstance.particleEmitter)
            {
                emitRipplesUp = ripplesUpInstance.particleEmitter;
                emitRipplesUp.emit = false;
            }
            ripplesDownInstance = Instantiate(ripples) as GameObject;
            ripplesDownInstance.transform.parent = GetAiSystem().gameObject.transform;
            if (ripplesDownInstance.particleEmitter)
            {
                emitRipplesDown = ripplesDownInstance.particleEmitter;
                emitRipplesDown.emit = false;
            }
            
        }
        else
        {
            Debug.Log("Not set an prefab of ripples");
        }

        mTransf = transform;
        mTransf.position = waypoints[lastNode].position;
        mShadow = Instantiate(shadow) as GameObject;
        mShadow.transform.position = mTransf.position;
        mShadow.transform.parent = mTransf;

        // Faces the first linked node of the spawn node, so that node needs at least one link.
        mTransf.LookAt(waypoints[waypoints[lastNode].linkPoint[0]].position);

        offset = new Vector3(Random.Range(-offset.x, offset.x), 0f, Random.Range(-offset.z, offset.z));
        // Shifts the frog by the same offset that ordinary targets use.
        mTransf.position -= offset;

        anim = GetComponentInChildren<Animation>();

        lastTime = Time.time;
        jumpTime = 0f;
        // Between lagTime and twice lagTime, for example 1 to 2 s with the default.
        randomLagTime = Random.Range(lagTime, lagTime + lagTime);

        // lastNode equals nextNode here, so spawning on a water node counts as starting in water.
        isWater = IsWater();
        if (isWater)
        {
            currentRotateSpeed = rotateSpeed * 3f;
        }
        else
        {
            currentRotateSpeed = rotateSpeed;
        }
        
        if (idleAnimationRnd != null)
        {
            // LogicAI only starts when idle, jump and swim clips are all set; otherwise the frog
            // stays still.
            if (jumpAnimation != string.Empty && swimAnimation != string.Empty)
            {
                currentIdleAnimation = idleAnimationRnd[0].name;

                anim[jumpAnimation].wrapMode = WrapMode.Once;
                anim[swimAnimation].wrapMode = WrapMode.Once;
                for (int i = 0; i < idleAnimationRnd.Length; i++)
                {
                    anim[idleAnimationRnd[i].name].wrapMode = WrapMode.Loop;
                }

                PriorityAnimation(ref idleAnimationRnd);

                // Random.Range(0, 100) yields 0 to 99, so with frequencyIdle 50 only 51 to 99
                // pass, about 49% of the time.
                if (Random.Range(0, 100) > frequencyIdle)
                {
                    currentIdleAnimation = RandomAnimation(anim, idleAnimationRnd, ref currentIdleNumAnim);
                    randomIdleTime = anim[currentIdleAnimation].length * anim[currentIdleAnimation].speed;
                }

                StartCoroutine("LogicAI");
            }
            else
            {
                Debug.Log("Were not given all the animations");
            }
        }
		
		// Tilts the frog toward the camera; LogicAI removes this tilt around each movement step
		// and restores it afterward.
		mTransf.Rotate(angleToCamera, 0f, 0f);
    }

    IEnumerator LogicAI()
    {
        while (true)
        {
            // When the frog is farther than distanceToCamera from this point the tick only waits.
            posCulling = GetAiSystem().GetCameraView();

            if (Vector3.Distance(posCulling, mTransf.position) < distanceToCamera)
            {
                if (pipeEffect)
                {
                    // Re-checks distance to the stored pipe position, so pipeEffect turns itself
                    // off once the frog is beyond distanceLookPipe; while it is on, idles are
                    // cancelled.
                    Pipe(posPipe);
                    randomIdleTime = 0f;
                    if (!isOil)
                    {
                        notPath = PipeEffect(ref nextNode, ref lastNode, offset, ref speedAdd, ref t, distanceLookPipe, posPipe, mTransf.position, radiusPoint);//рассчет путей
                    }
                    idle = false;
                }
                else
                {
                    speedAdd = 1f;
                    notPath = true;
                }
                
                if (Time.time > ripplesTimeDeathDown && emitRipplesDown != null)//end рябь
                {
                    emitRipplesDown.emit = false;
                }
                if (Time.time > ripplesTimeDeathUp && emitRipplesUp != null)
                {
                    emitRipplesUp.emit = false;
                }
                
                if (notPath && Time.time > randomIdleTime)
                {
                    if (waypoints[nextNode].typePoint == TypeLink.freePointEvent)
                    {
                        // property[0].arg is the trigger radius of the event node; once oil has
                        // been touched the radius no longer matters.
                        if (Vector3.Distance(mTransf.position, waypoints[nextNode].position) < waypoints[nextNode].property[0].arg || isOil)
                        {
                            if (waypoints[nextNode].eventPoint == "hole")//destroy frog
                            {
                                StartCoroutine("DestroyInHole");
                                yield break;
                            }
                            if (waypoints[nextNode].eventPoint == "oil")
                            {
                                isOil = true;
                                // Mid-jump, isOil stays set and later ticks retry until the jump
                                // has landed.
                                if (!moveJump)
                                {
                                    IsOil();
                                    StartCoroutine("DestroyInOil");
                                    yield break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With a pipe nearby PipeEffect decides arrival instead of this check.
                        if (!pipeEffect && trigerNode == false && Vector3.Distance(mTransf.position, waypoints[nextNode].position - offset) < radiusPoint)
                        {
                            trigerNode = true;
                        }
                        
                        if (trigerNode)
                        {
                            isOil = IsOil();

                            if (!idle)
                            {
                                // Idle is only rolled on land away from a pipe, and a new lag
                                // between lagTime and three times it is drawn alongside.
                                if (waypoints[nextNode].typePoint != TypeLink.waterLink && !pipeEffect && !isWater)//idle только если не вода
                                {
                                    randomLagTime = Random.Range(lagTime, lagTime * 3f);//иногда упреждение по паузам может не совпадать с шансом возникновения idle
                                    if (Random.Range(0, 100) > frequencyIdle)//случайная idle
                                    {
                                        idle = true;
                                    }
                                }
                            }
                            else // происходит переход в idle
                            {
                                PlayIdle();
                            }

                            int rndEnd = 0;
                            // RandomNextWaypoint returning the current node means no move, so the
                            // frog idles instead.
                            if (!idle && Time.time > randomIdleTime && waypoints[nextNode].linkPoint.Count > 1)//не ждать прыжка
                            {
                                rndEnd = RandomNextWaypoint(nextNode, lastNode, borderlandZ, 30f, gameObject);
                                if (rndEnd == nextNode)
                                {
                                    PlayIdle();
                                }
                                else
                                {
                                    lastNode = nextNode;
                                    nextNode = rndEnd;
                                    t = 0f;
                                    trigerNode = false;
                                    isWater = IsWater();
                                    // Leaving water, a short lag and half a second on the first
                                    // idle clip let the swim end before hopping resumes.
                                    if (moveSwim && !isWater)
                                    {
                                        randomLagTime = 0.04f;
                                        randomIdleTime = 0.5f + Time.time;
                                        anim.Play(idleAnimationRnd[0].name);
                                        moveSwim = false;
                                        jumpTime = 0f;
                                    }
                                }
                            }
                        }
                    }
                }
                
                if (notPath)
                {
					// Moves once the idle time is over, or at any time while a jump is in flight
					// so it can land.
					if (Time.time > randomIdleTime || moveJump)
					{						
						mTransf.Rotate(-angleToCamera, 0f, 0f);
					
						if (!isWater)
						{
						    // This reduces to !idle || moveJump.
						    if ((!idle && !moveJump) || moveJump)
						    {
						        if (waypoints[nextNode].typePoint == TypeLink.freePointEvent)
						        {
						            // Event nodes get a jump shortened by kLastJump, for example
						            // 30 * 0.7 = 21, aimed at the exact node position without
						            // offset; near a pipe speedAdd shrinks the lag, for example
						            // 1.5 / 100 gives 0.015, clamped up to 0.05.
						            moveJump = MoveJumpPlay(mTransf, anim, jumpAnimation, speed, lenghtJump * kLastJump,
						                Mathf.Clamp(randomLagTime / speedAdd, 0.05f, 10f), ref lastTime, ref jumpTime,
						                waypoints[nextNode].position - mTransf.position);//Dead point
						        }
						        else
						        {
						            moveJump = MoveJumpPlay(mTransf, anim, jumpAnimation, speed, lenghtJump,
						                Mathf.Clamp(randomLagTime / speedAdd, 0.05f, 10f), ref lastTime, ref jumpTime,
						                waypoints[nextNode].position - offset - mTransf.position);
						        }

						        //sound,effect jump
						        if (moveJump && !isEffectJumpUp)
						        {
						            if (jumpSound != null)
						            {
						                sounds.PlaySound(jumpSound, mTransf.position, null);
						            }

						            isEffectJumpUp = true;
						            isEffectJumpDown = false;
						        }
						        else if (!moveJump && !isEffectJumpDown)
						        {
						            JumpEffect();
						            isEffectJumpUp = false;
						            isEffectJumpDown = true;
						        }
						    }
						}
						else
						{
							// Swimming uses the swim clip, speedInWater and a fixed 0.04 lag.
							moveSwim = MoveJump(mTransf, anim, swimAnimation, speedInWater, lenghtJump, 0.04f, ref lastTime, ref jumpTime, waypoints[nextNode].position - offset - mTransf.position);
						}
						


						// Turns toward the target only while moving and before the node is
						// reached; with a pipe close (speedAdd above 1) it turns at 80% speed.
						if (isOil==false && Time.time > randomIdleTime)
						{
						    if (moveJump || moveSwim)
						    {
						        if (!trigerNode)
						        {
						            if (speedAdd > 1f)
						            {
						                if (waypoints[nextNode].typePoint == TypeLink.freePointEvent)
						                {
						                    RotateLookFadeAxesXZ(mTransf, nextNode, currentRotateSpeed * 0.8f, ref t, Vector3.zero);//Dead point
						                }
						                else
						                {
						                    RotateLookFadeAxesXZ(mTransf, nextNode, currentRotateSpeed * 0.8f, ref t, offset);
						                }
						            }
						            else
						            {
						                RotateLookFadeAxesXZ(mTransf, nextNode, currentRotateSpeed, ref t, offset);
						            }
						        }
						    }
						}
						
						
						mTransf.Rotate(angleToCamera, 0f, 0f);
						
					}
                }
                
                // Cross-fades idle clips; if the clip did not change it is simply played.
                if (!weightIdle)
                {
                    if (lastIdleAnimation != currentIdleAnimation)
                    {
                        weightIdle = Weight(anim, anim[lastIdleAnimation], false, timeFadeAnimation);
                        Weight(anim, anim[currentIdleAnimation], true, timeFadeAnimation);
                    }
                    else
                    {
                        weightIdle = true;
                        anim.Play(currentIdleAnimation);
                    }
                }
            }
            
            yield return new WaitForSeconds(0.02f);//50 calculate per second
        }
    }

    IEnumerator DestroyInHole()
    {
        string nameAnim = holeAnimation.name;
        weightIdle = true;
        lastIdleAnimation = jumpAnimation;
        currentIdleAnimation = nameAnim;
        anim[nameAnim].speed = holeAnimation.speedMinMax.x;
        anim[nameAnim].wrapMode = WrapMode.Once;

        // Getting into the hole raises the score and adds 10 to the magic bar.
        CameraPipe mainThread = Camera.main.GetComponent<CameraPipe>();
        if (mainThread && waypoints[nextNode].eventPoint == "hole")
        {
            mainThread.UpScore();
        }
        mainThread.magicLine.AddMagic(10f);

        Renderer rend = mShadow.GetComponentInChildren<Renderer>();
        float minusAlphaShadow = 1f;
        Color color = new Color(0f, 0f, 0f, 0f);
        if (rend)
        {
            color = rend.material.GetColor("_Color");
            // Alpha removed per 0.02 s step so the shadow fades over the clip length; for example
            // alpha 1 and length 2 give 0.01 per step over 100 steps.
            minusAlphaShadow = color.a / anim[nameAnim].length * 0.02f;
        }

        if (toHoleSound != null)
        {
            sounds.PlaySound(toHoleSound, mTransf.position, null);
        }

        // End moment is the clip length divided by its playback speed.
        float lastTime = Time.time + anim[nameAnim].length / anim[nameAnim].speed;
        while (Time.time < lastTime)
        {
            if (Vector3.Distance(waypoints[nextNode].position, mTransf.position) > 0.1f)
            {
                // Approach speed is 25 with a second or more left and falls to 0 at the end.
                MoveXYZ(mTransf, 25f * Mathf.Clamp01(lastTime - Time.time), waypoints[nextNode].position);
            }
            
            if (rend)
            {
                color.a -= minusAlphaShadow;
                rend.material.SetColor("_Color", color);
            }

            // The hole clip starts once the jump clip has finished.
            if (!anim.IsPlaying(jumpAnimation))
            {
                anim.Play(nameAnim);
            }
            yield return new WaitForSeconds(0.02f);
        }

        DestroyFrog();
        yield break;
    }

    IEnumerator DestroyInOil()
    {
        string nameAnim = oilAnimation.name;
        Vector3 scale = mTransf.localScale;
        anim[nameAnim].wrapMode = WrapMode.Once;
        anim.Play(nameAnim);

        CameraPipe mainThread = Camera.main.GetComponent<CameraPipe>();
        if (mainThread && waypoints[nextNode].eventPoint == "oil")
        {
            mainThread.KillScore();
        }

        if (toOilSound != null)
        {
            sounds.PlaySound(toOilSound, mTransf.position, null);
        }

        while (anim.IsPlaying(nameAnim))
        {
            // Each 0.02 s step sinks the frog and flattens its Y scale by 0.004 until the oil clip
            // stops.
            mTransf.Translate(Vector3.down * (Time.deltaTime * speedSink), Space.World);
            scale.y -= 0.004f;
            mTransf.localScale = scale;
            yield return new WaitForSeconds(0.02f);
        }

        DestroyFrog();
        yield break;
    }

    void DestroyFrog()
    {
        Destroy(gameObject);
    }

    void JumpEffect()
    {
        if (effectJump)
        {
            GameObject newEffect = Instantiate(effectJump) as GameObject;
            newEffect.transform.position = mTransf.position;
            newEffect.transform.rotation = mTransf.rotation;
        }
    }

    /// <summary>
    /// Does nothing mid-jump; otherwise picks a weighted idle clip and starts a cross-fade to it.
    /// </summary>
    void PlayIdle()
    {
        if (!moveJump)
        {
            lastIdleAnimation = currentIdleAnimation;
            currentIdleAnimation = RandomAnimationWieght(anim, idleAnimationRnd, ref currentIdleNumAnim);
            // For example count 2, length 1.5 and speed 1 keep the frog idle for 3 seconds.
            randomIdleTime = idleAnimationRnd[currentIdleNumAnim].count * anim[currentIdleAnimation].length / anim[currentIdleAnimation].speed + Time.time;
            weightIdle = false;
            idle = false;
        }
    }

    /// <summary>
    /// True when the target is an oil event node; starts the lower ripples at the frog if they are
    /// not running and ends any jump.
    /// </summary>
    bool IsOil()
    {
        if (waypoints[nextNode].typePoint == TypeLink.freePointEvent && waypoints[nextNode].eventPoint == "oil")//рябь
        {
            if (!emitRipplesDown.emit)
            {
                posRipples = mTransf.position;
                ripplesDownInstance.transform.position = posRipples;
                ripplesDownInstance.active = true;
                ripplesTimeDeathDown = Time.time + ripplesTimeLife;
                emitRipplesDown.emit = true;
            }
            moveJump = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Relies on isWater still holding the previous result, since callers assign the return
    /// afterward; entering water starts the lower ripples, leaving it starts the upper ones.
    /// </summary>
    bool IsWater()
    {
        if (waypoints[lastNode].typePoint == TypeLink.waterLink && waypoints[nextNode].typePoint == TypeLink.waterLink)
        {
            if (isWater == false && emitRipplesDown.emit == false)
            {
                posRipples = mTransf.position;
                posRipples.y = waterLevelAxesY;
                ripplesDownInstance.transform.position = posRipples;
                ripplesDownInstance.active = true;
                ripplesTimeDeathDown = Time.time + ripplesTimeLife;
                emitRipplesDown.emit = true;
            }
            currentRotateSpeed = rotateSpeed * 3f;
            moveJump = false;
            return true;
        }
        else if (isWater && !emitRipplesUp.emit)
        {
            posRipples = mTransf.position;
            posRipples.y = waterLevelAxesY;
            ripplesUpInstance.transform.position = posRipples;
            ripplesUpInstance.active = true;
            ripplesTimeDeathUp = Time.time + ripplesTimeLife;
            emitRipplesUp.emit = true;
        }
        currentRotateSpeed = rotateSpeed;
        return false;
    }
	
	/// <summary>
	/// Public entry for the pipe position; the frog reacts only within distanceLookPipe of it.
	/// </summary>
	public void Pipe(Vector3 posPipe)
    {
        if (Vector3.Distance(mTransf.position, posPipe) < distanceLookPipe)
        {
            this.posPipe = posPipe;
            pipeEffect = true;
            firstLast = false;
        }
        else
        {
            pipeEffect = false;
        }
    }

    /// <summary>
    /// Returns whether the frog may keep moving this tick; also sets speedAdd.
    /// </summary>
    bool PipeEffect(ref int nextNode, ref int lastNode, Vector3 offset, ref float speedAdd, ref float time, float distChar, Vector3 posBear, Vector3 mePos, float radiusNode)
    {
        float dist;
        Vector3 posNextNode = waypoints[nextNode].position - offset;

        dist = Vector3.Distance(posNextNode, posBear);

        bool er = false;

        // Acts when the frog is closer to its target than the pipe is, or has already reached the
        // target.
        if ((Vector3.Distance(posNextNode, mePos) < dist) || trigerNode)
        {
            if (Vector3.Distance(posNextNode, mePos) < radiusNode || trigerNode)
            {
                // At the target, FarWaypoint looks for a linked node leading away from the pipe;
                // if none is found the frog holds still.
                er = FarWaypoint(nextNode, ref nextNode, ref lastNode, offset, posBear, ref time);
                if (er)
                {
                    trigerNode = false;
                    firstLast = false;
                }
            }
            else
            {
                er = true;
            }
        }
        else if (!firstLast)
        {
            // The pipe is nearer the target, so the frog turns back to its last node if that node
            // is free, swapping claims on the two nodes.
            if (waypoints[lastNode].free)
            {
                firstLast = true;
                int buffNode = lastNode;
                lastNode = nextNode;
                waypoints[nextNode].free = true;
                nextNode = buffNode;
                waypoints[nextNode].free = false;
                time = 0.1f;
                er = true;
                trigerNode = false;
            }
        }

        // Grows as the pipe nears; for example with distChar 100 and the pipe 50 away, 100 / 50 *
        // 50 = 100.
        speedAdd = distChar / Vector3.Distance(mePos, posBear) * 50;

        return er;
    }

    /// <summary>
    /// Among free or event-type links, takes the one that is nearer the frog than the pipe is and
    /// farthest from the pipe; distNaw starting at 1 drops links within 1 unit of the pipe.
    /// </summary>
    bool FarWaypoint(int waypoint, ref int nextNode, ref int lastNode, Vector3 offset, Vector3 posChar, ref float time)
    {
        float distNaw = 1f;
        float w;
        int distWaypoint = waypoint;

        foreach (int i in waypoints[waypoint].linkPoint)
        {
            if (waypoints[i].free || waypoints[i].typePoint == TypeLink.freePointEvent)
            {
                w = Vector3.Distance(waypoints[i].position - offset, posChar);
                if (Vector3.Distance(waypoints[i].position - offset, mTransf.position) < w && w > distNaw)
                {
                    distNaw = w;
                    distWaypoint = i;
                }
            }
        }

        // On success the old node is released and the new one claimed.
        if (distWaypoint != waypoint)
        {
            lastNode = waypoint;
            waypoints[waypoint].free = true;
            nextNode = distWaypoint;
            waypoints[nextNode].free = false;
            time = 0f;
            return true;
        }
        return false;
    }

    public Transform Transf
    {
        get { return mTransf; }
        set { mTransf = value; }
    }

    /// <summary>
    /// Releases both claimed nodes so they read as free again before the object goes.
    /// </summary>
    public override void Destroy()
    {
        waypoints[lastNode].free = true;
        waypoints[nextNode].free = true;
        Destroy(gameObject);
    }

    /// <summary>
    /// Copies configuration from another frog; Start derives rotateSpeed, radiusPoint and the
    /// random offset from these values, so the copy must come before Start.
    /// </summary>
    public void SetParametrs(FrogMiniGameAI param)
    {
        smoothPath = param.smoothPath;
        speed = param.speed;
        offset = param.offset;
        jumpAnimation = param.jumpAnimation;
        swimAnimation = param.swimAnimation;
        lenghtJump = param.lenghtJump;
        lagTime = param.lagTime;
        idleAnimationRnd = param.idleAnimationRnd;
        distanceLookPipe = param.distanceLookPipe;
        speedInWater = param.speedInWater;
        waterLevelAxesY = param.waterLevelAxesY;
        ripples = param.ripples;
        ripplesTimeLife = param.ripplesTimeLife;
        angleToCamera = param.angleToCamera;
        frequencyIdle = param.frequencyIdle;
        borderlandZ = param.borderlandZ;
        shadow = param.shadow;
        timeFadeAnimation = param.timeFadeAnimation;
        effectJump = param.effectJump;
        oilAnimation = param.oilAnimation;
        holeAnimation = param.holeAnimation;
        jumpSound = param.jumpSound;
        toOilSound = param.toOilSound;
        toHoleSound = param.toHoleSound;
        kLastJump = param.kLastJump;
    }

    /// <summary>
    /// Each call returns a fresh list of the event names, hole and oil.
    /// </summary>
    public override List<string> GetState()
    {
        List<string> listString = new List<string>();
        listString.AddRange(state);
        return listString;
    }

    /// <summary>
    /// Each state has one Radius property, 20 for hole and 50 for oil; other names get null.
    /// </summary>
    public override List<PropertyEvent> GetProperty(string valueState)
    {
        List<PropertyEvent> listPropertyEvent = new List<PropertyEvent>();

        if (valueState == state[0])
        {
            listPropertyEvent.Add(new PropertyEvent("Radius", 20f));
            return listPropertyEvent;
        }

        if (valueState == state[1])
        {
            listPropertyEvent.Add(new PropertyEvent("Radius", 50f));
            return listPropertyEvent;
        }

        return null;
    }

    public override string[] GetSupportLink()
    {
        return supportPoint;
    }
}
