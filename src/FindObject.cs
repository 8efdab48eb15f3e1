/*
 * Runs a hidden-object minigame. Start picks the crow or frog variant from the static
 * minigameNumber, activates the matching entry of minigameSpecifics, and builds one textured quad
 * per layer read from an XML resource. Every layer except the first, and except those whose name
 * contains "_skip", gets a collider and an ObjectFind and counts toward totalCount, whose setter
 * rewrites the on-screen text. Update raycasts each mouse release and removes the first hit
 * object, in RaycastAll order, whose pixel under the cursor is opaque enough. Analyze ends the
 * game when the count reaches zero.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
public class FindObject : MonoBehaviour
{
    /// <summary>
    /// A value of 1 selects crow and 2 selects frog. The value minus one also indexes
    /// minigameSpecifics and settings.materials, so it must be 1 or 2 for those lookups to succeed.
    /// </summary>
    public static int minigameNumber = 1; 
    public  Texture2D crowBackTexture;
    public Texture2D frogBackTexture;
    public float cameraMoveTime=3;
    public GameObject[] minigameSpecifics;
    private string text_tmp;
    private string gameType;
    public FindObjectSettings settings;

    private float noHintCounter=0;
    public int itemsToFind1 = 5;
    public int itemsToFind2 = 10;
    public float magicLineEmptySpeed = 1f;
    private int _totalCount=0;
    /// <summary>
    /// Every assignment rewrites the text by replacing "%i" in text_tmp, so text_tmp must already
    /// be set. PlaceObjects increments _totalCount directly and writes the text once at the end.
    /// </summary>
    public int totalCount
    {
        get { return _totalCount; }
        set {
            _totalCount = value;
            text.RewriteText(text_tmp.Replace("%i",_totalCount.ToString()));
        }
    }
   [HideInInspector]
    public List<ObjectFind> objects = new List<ObjectFind>();
public GText text;
    private PSD psd;
    private string crows_correct="crows_correct";
    
    /// <summary>
    /// Needs gameType to be set first, because it names the Resources folder that holds the "psd"
    /// XML. Start sets it before PlaceObjects calls this method.
    /// </summary>
    public void ReadFromXML()
    {
        psd = new PSD();
        
        TextAsset textAsset =  (TextAsset)Resources.Load("_minigames/Hidden/FindItems/"+gameType+"/psd");       
        var serializer = new XmlSerializer(typeof(PSD));
        var reader = new StreamReader(new MemoryStream(textAsset.bytes));
        psd = (PSD)serializer.Deserialize(reader);
        reader.Close();
    }

    public static SoundControl soundCtrl;
    public void Start ()
    {
        print(minigameNumber);
        // Chooses the text template, the resource folder and the name of the sound played on a
        // correct find.
        if (minigameNumber == 1)
        {
            text_tmp = (FindObjectOfType(typeof(TextTmp)) as TextTmp).game_text.fcrow_text;
            gameType = "crow";
             crows_correct= "crows_correct";
        }
        else if (minigameNumber == 2)
        {
            text_tmp = (FindObjectOfType(typeof(TextTmp)) as TextTmp).game_text.ffrog_text;
            gameType = "frog";
            crows_correct = "frogs_correct";
        }
        else
        {
            Debug.LogError("Text loading error");
        }

        print(crows_correct);
        for (int i = 0; i < minigameSpecifics.Length; i++)
        {
            // Only the entry at index minigameNumber-1 stays active, and all the others are
            // deactivated.
            if (i != minigameNumber - 1)
                minigameSpecifics[i].SetActiveRecursively(false);
            else 
                minigameSpecifics[i].SetActiveRecursively(true);
        }
        PlaceObjects();

        lastClickTime = Time.time;
        soundCtrl = GameObject.Find("Music").GetComponent<SoundControl>();
        
		helpButtons = FindSceneObjectsOfType(typeof(HelpButton)) as HelpButton[];
        Game.paused = false;
        // Runs after PlaceObjects has counted the findable layers, so the setting can only lower
        // the goal. For example, 12 layers with itemsToFind1 = 5 give totalCount 5, and the game
        // ends after 5 finds. With itemsToFind1 = 20 the count stays at 12.
        if (minigameNumber == 1 && itemsToFind1 <= totalCount && itemsToFind1 >= 0)
        {
            totalCount = itemsToFind1;
        }
        if (minigameNumber == 2 && itemsToFind2 <= totalCount && itemsToFind2 >= 0)
        {
            totalCount = itemsToFind2;
        }
    }


    void PlaceObjects()
    {
        ReadFromXML();

		for (int i=0;i<psd.LAYER.Count;i++)
		{
            
			#region Load texture from file
			Texture2D texture;
            // Layer 0 is the background: its texture comes from an inspector field, it uses the
            // opaque material, and it never gets a collider.
            if (i == 0)
            {
                if (minigameNumber == 1)
                {
                    texture = crowBackTexture;
                   
                }
                else if(minigameNumber == 2)
                {
                    texture = frogBackTexture;
                }
                else
                {
                    texture = new Texture2D(1024, 768);
                }
            }
            else
			texture= Resources.Load("_minigames/Hidden/FindItems/"+gameType+"/"+psd.LAYER[i].PNG.NAME+"_32b",typeof(Texture2D)) as Texture2D;
            #endregion
            texture.wrapMode = TextureWrapMode.Clamp;
			GameObject objGameObject= new GameObject (psd.LAYER[i].NAME);

			
			Mesh mesh=new Mesh();
			
			// Vertices are 0 bottom-left, 1 bottom-right, 2 top-left and 3 top-right, so triangles
			// (2,3,0) and (3,1,0) cover the rectangle.
			int[] triangles= new int[6];
			Vector3[] vertices=new Vector3[4];
			Vector2[] uv=new Vector2[vertices.Length];

			triangles[0]=2;
			triangles[1]=3;
			triangles[2]=0;

			triangles[3]=3;
			triangles[4]=1;
			triangles[5]=0;
			
            // Layer coordinates count down from the top, so y is ROWS minus the edge. For example,
            // ROWS 768 and BOTTOM 700 give y = 68. The z value of -i-2 gives each later layer a
            // smaller z.
            vertices[0] = new Vector3(psd.LAYER[i].LEFT, psd.ROWS - psd.LAYER[i].BOTTOM, -i - 2);
            vertices[1] = new Vector3(psd.LAYER[i].RIGHT, psd.ROWS - psd.LAYER[i].BOTTOM, -i - 2);
            vertices[2] = new Vector3(psd.LAYER[i].LEFT, psd.ROWS - psd.LAYER[i].TOP, -i - 2);
            vertices[3] = new Vector3(psd.LAYER[i].RIGHT, psd.ROWS - psd.LAYER[i].TOP, -i - 2);
			uv[0]=new Vector2(0,0);
			uv[1]=new Vector2(1,0);
			uv[2]=new Vector2(0,1);
			uv[3]=new Vector2(1,1);
			
			mesh.name=psd.LAYER[i].NAME+"_mesh";
			mesh.vertices=vertices;
			mesh.triangles=triangles;
			mesh.uv=uv;
			
            mesh.RecalculateNormals();
			
			objGameObject.AddComponent<MeshFilter>().mesh=mesh;
			objGameObject.AddComponent<MeshRenderer>();

            if (i != 0)
            {
                objGameObject.renderer.material = settings.materials[minigameNumber - 1].transparent;
            }
            else
            {
                objGameObject.renderer.material = settings.materials[minigameNumber - 1].opaque;
            }
			objGameObject.renderer.material.mainTexture=texture;

			if (i!=0) {
                // Layers named with "_skip" are drawn but cannot be clicked or counted.
                if (psd.LAYER[i].NAME.Contains("_skip") == false)
                {
                    objGameObject.AddComponent(typeof(MeshCollider));
                    ObjectFind objectFind = objGameObject.AddComponent(typeof(ObjectFind)) as ObjectFind;
                    objectFind.manager = this;
                    // ObjectFind adds pixel offsets to this corner to place its particles.
                    objectFind.downLeftCorner = vertices[0];

                    objectFind.flyCurve = settings.flyCurve;
                    objectFind.spreadCurve = settings.spreadCurve;
                    objectFind.examplePS = settings.particleSystem;

                    objectFind.positionCurve = settings.positionCurve;

                    objects.Add(objectFind);
                    _totalCount++;


                }
			}

			objGameObject.transform.parent=transform;
		}
        text.RewriteText(text_tmp.Replace("%i", _totalCount.ToString()));
	}
    /// <summary>
    /// Joins Application.dataPath and localPath with a single separator. For example, "C:/P/Assets"
    /// and "/psd.xml" give "C:/P/Assets/psd.xml". Only one leading separator is stripped.
    /// </summary>
    public static string GetFullPath(string localPath)
    {
        string fullPath = Application.dataPath.Trim();
        if (!fullPath.EndsWith("/") && !fullPath.EndsWith("\\"))
        {
            fullPath = fullPath + "/";
        }

        localPath = localPath.Trim();
        if (localPath.StartsWith("/") || localPath.StartsWith("\\"))
        {
            localPath = localPath.Substring(1);
        }

        return fullPath + localPath;
    } 
    private bool canUseHint = true;
    private bool canClick = true;
    public void Hint()
    {
        // Update sets this back to true after settings.noHintTime seconds.
        canUseHint = false;
        if (objects.Count > 0) {
            
            // Needs at least one HelpButton in the scene whenever objects remain.
            Vector3 ourPos=helpButtons[0].transform.position;
            // The target is the centre of a random remaining object's bounds, moved 10 units along
            // -z.
            Vector3 objPos = objects[UnityEngine.Random.Range(0,objects.Count)].collider.bounds.center-Vector3.forward*10;
            StartCoroutine(Fly(ourPos,objPos));
        }

        // The callback is sent even when no objects remain.
        if (GenericMinigameLogic.I != null)
            GenericMinigameLogic.I.SendMessage("HintCallback");
        else
            Debug.Log("I null");

	}
    public float flyTime = 1f;
    public Transform flyinHintPrefab;        
    public AnimationCurve speedCurve;
    public AnimationCurve YCurve;

	private HelpButton[] helpButtons;
    private float lastClickTime;
    private float noclickCounter=0;
    public void Analyze()
    {
        if(totalCount==0)
        {
            StopGame();
        }
    }
	
    /// <summary>
    /// Pauses the game, which halts Update, shuts down every help button, shows the map and
    /// disables every UIControl3D.
    /// </summary>
    public void StopGame ()
    {
        Game.paused = true;
		for (int i=0;i<helpButtons.Length;i++)
		{
			helpButtons[i].ShutDown();
		}

        PuzzlePicture.singleton.ShowMap();
    	UIControl3D [] uicontrol  = (FindObjectsOfType(typeof(UIControl3D)) as UIControl3D[]);
		for (int i = 0; i < uicontrol.Length; i++)
		{
			uicontrol[i].SetEnabled(false);
		}
    }
	 void Update()
	{
        if(Game.paused) return;
        

		// Both cooldowns advance only while the game is unpaused.
		if (!canUseHint) {
			noHintCounter+=Time.deltaTime;
			if (noHintCounter>=settings.noHintTime)
			{
				canUseHint=true;
				noHintCounter=0;

			}	
		}

        if(!canClick)
        {
            noclickCounter+=Time.deltaTime;
            if(noclickCounter>settings.cantClickTime)
            {
                canClick=true;
                settings.cursor.ChangeToForbidCursor(false);
                noclickCounter=0;
            }
        }
        
		if (Input.GetMouseButtonUp(0)) {
			
		 	Ray ray= Camera.main.ScreenPointToRay(Input.mousePosition);
		 	RaycastHit[] hit;
		 	Vector2 textCoord=new Vector2();
			
		 	hit=Physics.RaycastAll(ray,1000);


             if (canClick)
             {
		 	for (int i = 0; i < hit.Length; i++) {
		 		
		 		ObjectFind oh=hit[i].transform.GetComponent<ObjectFind>();
		 		if (oh!=null)
		 		{
		 			Texture2D texture;
		 			texture = hit[i].transform.renderer.material.mainTexture as Texture2D;
		 			// The hit's textureCoord lies in the 0..1 range and is scaled to pixels. For
		 			// example, (0.5, 0.25) on a 256x128 texture gives pixel (128, 32).
		 			textCoord= new Vector2(hit[i].textureCoord.x*texture.width,hit[i].textureCoord.y*texture.height);

                    Color color = texture.GetPixel((int)textCoord.x, (int)textCoord.y);
                     
                    // Clicks on transparent parts of a layer's rectangle don't count, so the loop
                    // moves on to the next hit.
                    if (color.a > 0.2f)
					{
						oh=hit[i].transform.GetComponent<ObjectFind>();
                        oh.Poof(hit[i].point - Vector3.forward*10);
                        
						objects.Remove(oh);
						totalCount--;
						Analyze();
                        
                        soundCtrl.PlaySound(crows_correct, Camera.main.ScreenToWorldPoint(Input.mousePosition), null);
                        
						// A successful find returns before the rate check below, so it never
						// updates lastClickTime and cannot trigger the lock.
						return;
					}
					
				}

                }
		 	}
             else
             {
                // While clicking is locked, a click only spawns the overclick effect and plays the
                // wrong-click sound.
                Instantiate(settings.overclickEffect, Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward*5f, Quaternion.identity);
                
                soundCtrl.PlaySound("hidden_not_correct", Camera.main.ScreenToWorldPoint(Input.mousePosition), null);
             }
            

			// Clicks closer together than 1/clicksPerSec seconds lock clicking for
			// settings.cantClickTime seconds. With clicksPerSec = 4, a gap under 0.25 s triggers
			// the lock. Because of the early return, lastClickTime stays unchanged in that case.
			if (Time.time-lastClickTime < 1f/settings.clicksPerSec)
			{
                canClick = false;
                settings.cursor.ChangeToForbidCursor(true);
                return;
			}
			lastClickTime=Time.time;
			
		}
			
	}
	
	
	/// <summary>
	/// Moves the prefab for flyTime seconds: speedCurve shapes progress along the line, and YCurve
	/// adds a vertical offset scaled by 100. The prefab is then destroyed and HintPrefab is spawned
	/// at the end point.
	/// </summary>
	IEnumerator Fly(Vector3 start, Vector3 end)
	{
			Transform obj= Instantiate(flyinHintPrefab) as Transform;
			obj.position=start;

			float t=0;
			while (t<flyTime) {
				obj.position= Vector3.Lerp(start,end,speedCurve.Evaluate(t/flyTime))+
					new Vector3(0,YCurve.Evaluate(t/flyTime)*100,0);

				yield return null;
				t+=Time.deltaTime;
			}
			Destroy(obj.gameObject);
                Instantiate(settings.HintPrefab,end,Quaternion.identity);
                
	}
}
