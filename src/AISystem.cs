/*
 * Sets up and runs a pool of AI models under this object and draws and edits the waypoint graph in
 * the scene view. Awake strips the template children, and Init must run before the AI works: it
 * caches the main camera, spawns every configured prefab through CreateObject and starts the
 * UpdateSystem coroutine. UpdateSystem keeps a culling point ahead of the camera that
 * GetCameraView returns. Stop tears down the spawned models and the coroutine, so Init can run
 * again. In edit mode, OnDrawGizmos reads worldRay, mouseClick and freeLinkEdit to place and chain
 * FreeWaypoint objects.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Класс AI системы, отвечает за инициализацию, симуляцию, обновление.
/// Слежение за игроком, создание путей, создание AI.
/// </summary>

[Serializable]
public class AISystem : MonoBehaviour
{
	#region private
	/// <summary>
	/// Holds every model spawned by CreateObject, so that Stop can destroy them.
	/// </summary>
	List<GameObject> instObjects = new List<GameObject>();
	#endregion
	#region public
	public bool gizmoShow = true;
	public float distanceOffAI = 1.0f;
    public int maxIdFreePoint = 2000;
	#endregion

	
	void Awake()
	{
		// The BaseAI on this object is disabled, so it serves only as a parameter source for
		// spawned models and never runs its own logic.
		BaseAI script = GetComponent<BaseAI>() as BaseAI;
		if(script != null) script.enabled = false;
		
		int width = gameObject.transform.GetChildCount();
		for(int i = 0; i < width; i++)
		{
			// Children with no children of their own are destroyed, and the rest only lose their
			// collider. Destroy is deferred to the end of the frame, so the child indices stay
			// valid during the loop.
			if(gameObject.transform.GetChild(i).GetChildCount() == 0)
				Destroy(gameObject.transform.GetChild(i).gameObject);
			else
				Destroy(gameObject.transform.GetChild(i).collider);
		}
	}

	#region PlayerLogic
	Transform tCamera;
	float distanceToCamera;
	Vector3 offsetCulling;
	Vector3 posCulling;

	int countObjects;

	public void Init()
	{
        if (aiScript != null)
        {
            tCamera = Camera.mainCamera.transform;
            // For example, with a far plane of 1000 and distanceOffAI of 1, each spawned model
            // gets 1000 × 0.6 × 1 = 600.
            distanceToCamera = Camera.mainCamera.far * 0.6f * distanceOffAI;
            offsetCulling = new Vector3(0, 0, Camera.mainCamera.far * 0.5f);
		
	        if (prefabs.Count != 0)
	        {
	            foreach (var prefab in prefabs)
	            {
	                if (prefab != null && prefab.model)
	                {
	                    // Each prefab with a model yields exactly count instances, and a count of
	                    // zero or less spawns none.
	                    for (int f = 0; f < prefab.count; f++)
	                    {
	                        CreateObject(prefab);
	                    }
	                }
	            }
	        }
        }
		

		// The string form is used so that Stop can end the coroutine by the same name.
		StartCoroutine("UpdateSystem");

		isActive = true;
	}

	bool isActive;
	/// <summary>
	/// Создание модельки AI
	/// </summary>
	public GameObject CreateObject(Prefab instObj)
	{
		// This counts every creation and is not reset by Stop, so it can exceed the number of live
		// models in instObjects.
		countObjects++;

		GameObject instrObj = Instantiate(instObj.model) as GameObject;
		instrObj.transform.parent = gameObject.transform;
		// The AI script is added by its asset name, so the script's class name must match that
		// name. It has to be added before the messages below, or nothing would be there to receive
		// them.
		instrObj.AddComponent(aiScript.name);
		
		// The AI component of the same type on this system object is passed as the parameter
		// template. DontRequireReceiver lets models without a handler ignore each message.
		instrObj.SendMessage("SetParametrs", GetComponent(aiScript.name), SendMessageOptions.DontRequireReceiver);
		instrObj.SendMessage("SetWaypoints", this, SendMessageOptions.DontRequireReceiver);
		instrObj.SendMessage("SetDistanceToCamera", distanceToCamera, SendMessageOptions.DontRequireReceiver);

		instObjects.Add(instrObj);

		return instrObj;
	}

	/// <summary>
	/// Функция отключает AI; уничтожает все созданные модели; делает ресет симулируемых объектов
	/// </summary>
	public void Stop()
	{
		if (instObjects.Count != 0 )
		{
			// Null entries, such as models that were already destroyed, are skipped.
			foreach(GameObject collection in instObjects)
			{
				if(collection != null)
				{
					collection.GetComponent<BaseAI>().Destroy();
				}
			}
		}

		// respawnPoint is cleared together with the instances, so a later Init starts with no
		// leftover spawn data.
		respawnPoint.Clear();
		instObjects.Clear();

		StopCoroutine("UpdateSystem");
		isActive = false;
	}

	/// <summary>
	/// AI Визуал функции
	/// </summary>
	IEnumerator UpdateSystem() 
	{
		while(true)
		{
			// This moves offsetCulling into the camera's rotation and then adds the camera
			// position. With the camera at the origin facing +Z and a far plane of 1000, this
			// gives (0, 0, 500).
			posCulling = tCamera.rotation * offsetCulling  + tCamera.position;
			
			// The culling point is refreshed about 16 times per second rather than on every frame.
			yield return new WaitForSeconds(0.06f);
		}
	}

	public Vector3 GetCameraView()
	{
		return posCulling;
	}
	#endregion

	public int GetCountObjects
	{
		get{return countObjects;}
	}

	public List<GameObject> GetListObjects
	{
		get{return instObjects;}
	}

	public bool IsActive
	{
		get{return isActive;}
	}
	public List<Prefab> prefabs = new List<Prefab>();
	public List<Waypoint> waypoints = new List<Waypoint>();
    public List<Waypoint> waypointsFree = new List<Waypoint>();
    public UnityEngine.Object idSelection;
    public string oldScript;
	public List<int> respawnPoint = new List<int>();
    public int countPrefabs;
    public int countFreePoints;
    public UnityEngine.Object aiScript;
    public FreeWaypoint lastCreate;
    public Vector3 pos;
    public bool foldout;

    public bool freeLinkEdit;
	public BoxCollider mColider;
	public Ray worldRay;
    public bool mouseClick;
    public Vector2 mousePos;
    #region gizmo
    void OnDrawGizmos()
    {
        if (gizmoShow)
        {
            if (!Application.isPlaying)
            {
                // The edit-mode part below runs only outside play mode. It consumes one ray per
                // gizmo pass.
                RaycastHit hit;
                hit = new RaycastHit();
                bool resultRay = false;

                if (freeLinkEdit || mouseClick)
                {
                    resultRay = Physics.Raycast(worldRay, out hit);
                    // The ray is zeroed after use, so the same ray is not cast again on the next
                    // gizmo pass.
                    worldRay = new Ray(Vector3.zero, Vector3.zero);
                }

                if (mouseClick)
                {
                    if (resultRay)
                    {
                        // A new free point is created only by a left click with link editing on,
                        // and only when the click does not hit an existing freeLink object.
                        if (Event.current.type == EventType.MouseDown &&
                            Event.current.button == 0 &&
                            !(OverPoint(hit.transform.name) == "freeLink") && freeLinkEdit)
                        {
                            // The counter is increased before naming, so the default start of 2000
                            // gives the names freeLink_2001, freeLink_2002, and so on.
                            maxIdFreePoint++;

                            GameObject free = new GameObject("freeLink_" + maxIdFreePoint);
                            free.transform.position = hit.point;
                            FreeWaypoint wayScript = free.AddComponent("FreeWaypoint") as FreeWaypoint;
                            BoxCollider mColider = free.AddComponent("BoxCollider") as BoxCollider;

                            mColider.size = new Vector3(10, 10, 10);
                            free.transform.parent = transform;

                            // The new point is linked in both directions to the previous one, so
                            // clicks in a row build a chain.
                            if (lastCreate != null)
                            {
                                wayScript.link.Add(lastCreate);
                                lastCreate.link.Add(wayScript);
                            }

                            lastCreate = wayScript;
                        }

                        idSelection = hit.transform.gameObject;
                    }
                    else
                    {
                        idSelection = null;
                    }
                }

                if (freeLinkEdit && resultRay)
                {
                    // While link editing is on, the system object itself stays selected instead of
                    // the object that was hit.
                    idSelection = gameObject;

                    if (lastCreate)
                    {
                        // Clicking an existing freeLink point links it both ways with the chain
                        // end and makes it the new end. Clicking the chain end again adds no
                        // self-link.
                        if (OverPoint(hit.transform.name) == "freeLink")
                        {
                            if (Event.current.type == EventType.MouseDown)
                            {
                                FreeWaypoint nLink = hit.transform.GetComponent<FreeWaypoint>();
                                if (lastCreate != nLink)
                                {
                                    nLink.link.Add(lastCreate);
                                    lastCreate.link.Add(nLink);
                                    lastCreate = nLink;
                                }
                            }

                            Gizmos.DrawIcon(hit.point, "waypointLink.tga");
                        }

                        // This draws a preview line from the chain end to the cursor hit point.
                        Gizmos.DrawLine(lastCreate.transform.position, hit.point);
                    }
                    else
                    {
                        if (OverPoint(hit.transform.name) == "freeLink")
                        {
                            if (Event.current.type == EventType.MouseDown)
                            {
                                // With no chain yet, clicking a freeLink point picks it as the
                                // start of a chain.
                                lastCreate = hit.transform.GetComponent<FreeWaypoint>();
                            }

                            Gizmos.DrawIcon(hit.point, "waypointLink.tga");
                        }
                        else
                        {
                            Gizmos.DrawIcon(hit.point, "waypointFree.tga");
                        }
                    }
                }

                // mouseClick stays true for the whole time link editing is on, so the next pass
                // raycasts again.
                if (freeLinkEdit || (Event.current.type == EventType.MouseDown && Event.current.button == 0))
                {
                    mouseClick = true;
                    mousePos = Event.current.mousePosition;
                }
                else
                {
                    mouseClick = false;
                }
            }

            try
            {
                if (waypoints == null)
                {
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }

            foreach (var item in waypoints)
            {
                if (item.linkPoint.Count != 0)
                {
                    foreach (var world in item.linkPoint)
                    {
                        // linkPoint holds indices into waypoints, and indices past the end of the
                        // list are skipped rather than drawn.
                        if (world < waypoints.Count)
                        {
                            Gizmos.DrawLine(waypoints[world].position, item.position);
                        }
                    }
                }

                if (item.typePoint == TypeLink.waterLink)
                {
                    Gizmos.DrawIcon(item.position, "waypoint2link.tga");
                }
                else if (item.typePoint == TypeLink.groundLink)
                {
                    Gizmos.DrawIcon(item.position, "waypointNlink.tga");
                }
                else if (item.typePoint == TypeLink.pointEvent || item.typePoint == TypeLink.freePointEvent)
                {
                    Gizmos.DrawIcon(item.position, "waypointEvent.tga");
                    // For event points, the first property's arg is drawn as the sphere radius.
                    if (item.property != null && item.property.Count > 0)
                    {
                        Gizmos.DrawWireSphere(item.position, item.property[0].arg);
                    }
                }
                else if (item.typePoint == TypeLink.freeLink)
                {
                    Gizmos.DrawIcon(item.position, "waypointFree.tga");
                }

            }
        }
    }

	string OverPoint(string str)
	{
		// This returns the text before the first underscore, so "freeLink_2001" gives "freeLink".
		// A name without an underscore is returned whole.
		string[] subStr = str.Split(new char[] { '_'});
		return subStr[0];
	}
	#endregion

	#region path
	/// <summary>
	/// Функция перерассчитывает координаты путей на указанную величину
	/// </summary>
	/// <param name="lastPathPos">Last path position.</param>
	/// <param name="currPathPos">Curr path position.</param>
	public void RecalculateWaypoints(Vector3 lastPathPos, Vector3 currPathPos)
	{
		// Every waypoint is moved by the same delta. For example, moving from (0,0,0) to (5,0,0)
		// adds 5 to each waypoint's X.
		Vector3 difPos = currPathPos - lastPathPos;
		
		for(int i = 0; i < waypoints.Count; i++)
		{
			waypoints[i].position = difPos + waypoints[i].position;
		}
	}
	#endregion
}
