using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Main module of the Hidden Minigame
/// It places objects on the scene, starts and stops game
/// It analyzes clicks, places hints, checks for end of game.
/// It Controls all the other things, makes everythig happen in a right moment.
/// </summary>

public class Hidden : MonoBehaviour {
	
	public static int minigameNumber = 3;
	
	/// <summary>
	/// This is a part of singletone, which is used to provide easy access from other classes.
	/// </summary>
	[HideInInspector] public static Hidden singletone;
	
	/// <summary>
	/// Probably, it would be better to create some ScriptableObject to be able to save settings between play mode,
	/// But we don't want to use his for some reason...
	/// </summary>
	[HideInInspector] public HiddenSettings settings;
	
	#region Fileds
	// XML acts as a bridge between Photoshop script and Unity
	// It is serialized psd and contains all our shapes and filters.
	private PSD psd;
	
	// Counter to manage Hints.
	private float noHintCounter = 0;
	
	[HideInInspector] public float cameraMoveTime = 3.0f;
	
	// We need to prevent from using hints if there already is hint floating, so we lock this feature.
	private bool canUseHint = true;
	
	// How many items to find. 10 in typical prototype, but it can be customised. Obvisouly, quantity can't be more than amout of items in the xml
	private int itemsToFind = 10;
	
	// If we have more than one help buttons, order of placement on in the prefab matters.
	private HelpButton[] helpButtons;
	
	[HideInInspector] public SoundControl soundCtrl;
	
	// Prefab of the "Stick"
	private GameObject stickPrefab;
	// Final effect, we need it to be added at the end of the stick's flight.
	public GameObject stickEffect;
	
	private Vector3 lastObjPos;
	
	public void ReadFromXML()
	{
		// Only the deserialized result is used, so the PSD built above is always replaced.
		psd = new PSD();
		// The asset name is the minigame number, so each of the three minigames reads its own
		// layer list from Resources.
		TextAsset _xml = (TextAsset) Resources.Load("_minigames/Hidden/Items/" + minigameNumber);
		XmlSerializer deserializer = new XmlSerializer(typeof(PSD));
		TextReader textReader = new StreamReader(new MemoryStream(_xml.bytes));
		psd = (PSD) deserializer.Deserialize(textReader);
		textReader.Close();
	}
	#endregion
	
	[HideInInspector] public Dictionary<string, Preview>	previewsScale = new Dictionary<string, Preview>();
	
	[HideInInspector] public Dictionary<string, int>		toFindList		= new Dictionary<string, int>();
	
	/// <summary>
	/// Sets the static instance on Awake so other scripts can reach it before StartGame runs.
	/// </summary>
	private void Awake()
	{
		singletone = this;
	}
	
	[HideInInspector] public MagicLineShaking magicLine;
	private float magicLineEmptySpeed = 3f;
	
	/// <summary>
	/// Order matters: settings and itemsToFind must be set before PlaceObjects, and helpButtons and
	/// stickPrefab must be filled before the round is unpaused at the end.
	/// </summary>
	public void StartGame(HiddenSettings settings) 
	{
		
		GameObject holder = GameObject.Find("holder");
		
		magicLine = holder.GetComponentInChildren(typeof(MagicLineShaking)) as MagicLineShaking;
		// Only minigame 3 drains magic; the other minigames hide the bar by disabling its parent,
		// yet the click handler still calls AddMagic on it.
		if (minigameNumber == 3)
		{
			magicLine.AddMagic(100f);
		}
		else 
		{
			magicLine.transform.parent.gameObject.SetActiveRecursively(false);
		}
		
		
		if(minigameNumber == 1)
		{
			GameObject exit_button = GameObject.Find("button_exit");
			
			if(exit_button != null)
			{
				exit_button.SetActiveRecursively(false);
			}
		}
		
		this.settings = settings;
		
		switch (minigameNumber)
		{
			case 1:
				itemsToFind	= settings.itemsToFind1;
				break;
			case 2:
				itemsToFind	= settings.itemsToFind2;
				break;
			case 3:
				itemsToFind	= settings.itemsToFind3;
				break;
		}

		
		print ("Start plcaing objects, hidden " + minigameNumber);
		PlaceObjects();
		
		print (toFindList.Count + " interactive objects");
		print (previewsScale.Count + " previews");
		
		soundCtrl = GameObject.Find("Music").GetComponent<SoundControl>();
		
		// Exactly one entry of minigameSpecifics stays active, the one at index minigameNumber -
		// 1.
		for (int i = 0; i < settings.minigameSpecifics.Length; i++)
		{
			if (i != minigameNumber - 1) settings.minigameSpecifics[i].SetActiveRecursively(false);
			else settings.minigameSpecifics[i].SetActiveRecursively(true);
		}
		
		
		helpButtons = FindSceneObjectsOfType(typeof(HelpButton)) as HelpButton[];
		
		stickPrefab = settings.stickPrefab;

		Game.paused = false;
	}
	
	/// <summary>
	/// Pausing first stops Update, so no more clicks, magic drain or lose checks happen after a
	/// win.
	/// </summary>
	public void WinGame()
	{
		Game.paused = true;

		if(minigameNumber == 1)
		{
			GenericMinigameLogic.I.WinDialogue();
		}
		else
		{
			PuzzlePicture.singleton.ShowMap();
		}

		for (int i = 0; i < helpButtons.Length; i++) helpButtons[i].ShutDown();


		UIControl3D[] buttonsUI = FindObjectsOfType(typeof(UIControl3D)) as UIControl3D[];
		for (int i = 0; i < buttonsUI.Length; i++)
		{
			buttonsUI[i].SetEnabled(false);
		}
	}
	
	public void LooseGame()
	{
		Game.paused = true;
		
		GenericMinigameLogic.I.LoseDialogue();
		
		for (int i = 0; i < helpButtons.Length; i++) helpButtons[i].ShutDown();
	}
	
	/// <summary>
	/// Layer 0 is the opaque background; every other layer becomes a transparent quad in front of
	/// it.
	/// </summary>
	private void PlaceObjects()
	{
		ReadFromXML();
		
		Texture2D texture	= Resources.Load("_minigames/Hidden/Items/" + psd.LAYER[0].PNG.NAME + "_dxt1", typeof(Texture2D)) as Texture2D;
		Rect[] rects		= settings.previewsWindowRects.ToArray();
		int slot			= 0;
		
		List<int> available				= new List<int>();
		List<int> toFind				= new List<int>();
		List<int> toDecorateAlsoTransparent	= new List<int>();
		List<int> toSkip				= new List<int>();
		
		// Searching for interactive objects in PSD and other layers for separate effects
		
		for (int i = 1; i < psd.LAYER.Count; i++)
		{
			// Only plain layers can be picked as items; "Bright_" layers are filters for the layer
			// below, while "_bake" and "_skip" layers are only decoration.
			if (!psd.LAYER[i].NAME.Contains("Bright_") && !psd.LAYER[i].NAME.Contains("mask") && !psd.LAYER[i].NAME.Contains("_bake") && !psd.LAYER[i].NAME.Contains("_skip"))
			{
				available.Add(i);
			}
			if (psd.LAYER[i].NAME.Contains("_bake"))
			{
				toDecorateAlsoTransparent.Add(i);
			}
			if (psd.LAYER[i].NAME.Contains("_skip"))
			{
				toSkip.Add(i);
			}
		}
		
		// Picks itemsToFind distinct layers without repeats; if itemsToFind is larger than the
		// available count, Random.Range returns 0 on an empty list and available[0] throws.
		for (int i = 0; i < itemsToFind; i++)
		{
			int n			= Random.Range(0, available.Count);
			toFind.Add(available[n]);
			available.RemoveAt(n);
		}
		
		layersCount = psd.LAYER.Count;
		
		for (int i = 0; i < psd.LAYER.Count; i++)
		{
			
			if(psd.LAYER[i].NAME.Contains("Bright"))
			{
				continue;
			}
			
			#region Making the mesh with textures
			
			// The GameObject takes the layer name, and that name keys toFindList, previewsScale
			// and the later GameObject.Find calls.
			GameObject _go				= new GameObject(psd.LAYER[i].NAME);
			Mesh mesh					= new Mesh();
			int[] triangles				= new int[6];
			Vector3[] vertices			= new Vector3[4];
			Vector2[] uvs				= new Vector2[vertices.Length];
			
			// Mesh building
			
			triangles[0]				= 2;
			// Two triangles over the corners 0=bottom-left, 1=bottom-right, 2=top-left,
			// 3=top-right.
			triangles[1]				= 3;
			triangles[2]				= 0;
			triangles[3]				= 3;
			triangles[4]				= 1;
			triangles[5]				= 0;
			
			// Orthogonal mesh has rather simple vertices
			// Old Scale, should be decreased ***PSD.ROWS - PSD.LAYER[i].BOTTOM***
			vertices[0]					= new Vector3(psd.LAYER[i].LEFT, psd.ROWS - psd.LAYER[i].BOTTOM, -i - 2);
			// PSD y grows downward and world y grows upward, so y is flipped with ROWS; z = -i - 2
			// puts later layers nearer the camera, for example layer 5 at z -7.
			vertices[1]					= new Vector3(psd.LAYER[i].RIGHT, psd.ROWS - psd.LAYER[i].BOTTOM, -i - 2);
			vertices[2]					= new Vector3(psd.LAYER[i].LEFT, psd.ROWS - psd.LAYER[i].TOP, -i - 2);
			vertices[3]					= new Vector3(psd.LAYER[i].RIGHT, psd.ROWS - psd.LAYER[i].TOP, -i - 2);
			
			uvs[0]						= new Vector2(0, 0);
			uvs[1]						= new Vector2(1, 0);
			uvs[2]						= new Vector2(0, 1);
			uvs[3]						= new Vector2(1, 1);
			
			mesh.name					= psd.LAYER[i].NAME + "_mesh";
			mesh.vertices				= vertices;
			mesh.triangles				= triangles;
			mesh.uv						= uvs;
			mesh.RecalculateNormals();
			
			_go.AddComponent<MeshFilter>().mesh = mesh;
			_go.AddComponent<MeshRenderer>();
			
			if (i != 0)
			{
				_go.renderer.material = settings.mats[minigameNumber - 1].transparent;
			}
			else
			{
				_go.renderer.material = settings.mats[minigameNumber - 1].opaque;
			}
			
			#endregion
			
			// All textures have bright filters on top of their layers, here we find them and apply.
			Texture2D tex;
			if (i != 0)
				{
					tex			= Resources.Load("_minigames/Hidden/Items/" + psd.LAYER[i].PNG.NAME + "_32b", typeof(Texture2D)) as Texture2D;
				}
			else
				{
					tex			= texture;
				}
			
			tex.wrapMode = TextureWrapMode.Clamp;
			
			// A "Bright_NN" layer right after a layer brightens it by NN/100; for example
			// "Bright_25" gives 0.25.
			if (i < psd.LAYER.Count - 1)
			{
				if (psd.LAYER[i + 1].NAME.Contains("Bright_"))
				{
					float Alpha	= float.Parse(psd.LAYER[i + 1].NAME.Replace("Bright_", string.Empty)) / 100f;
					_go.renderer.material.mainTexture = AdjustBrightness(tex, Alpha);
				}
				else
				{
					_go.renderer.material.mainTexture = tex;
				}
			}
			else
			{
				_go.renderer.material.mainTexture = tex;
			}
			
			// We don't add anything to the layer, if it's not interactive object
			// layer "0" stands for background (opaque), so we skip it too
			if (i != 0 && toFind.Contains(i))
			{
				_go.AddComponent(typeof(MeshCollider));
				HiddenObject _ho			= _go.AddComponent(typeof(HiddenObject)) as HiddenObject;
				_ho.manager					= this;
				_ho.downLeftCorner			= vertices[0];
				_ho.flyCurve				= settings.flyCurve;
				_ho.spreadCurve				= settings.spreadCurve;
				_ho.examplePS				= settings.particleSystem;
				_ho.positionCurve			= settings.positionCurve;
				
				
				// Several layers with the same name count as one item needing several finds, and
				// they share one preview.
				if(toFindList.ContainsKey(_go.name))
				{
					toFindList[_go.name]++;
				}
				else
				{
					
					toFindList.Add(_go.name, 1);
					
					GameObject _preview = new GameObject(psd.LAYER[i].NAME + "_preview");
					Mesh previewMesh = new Mesh();
					
					int[] previewTriangles = new int[6];
					
					previewTriangles[0] = 2;
					previewTriangles[1] = 3;
					previewTriangles[2] = 0;
					previewTriangles[3] = 3;
					previewTriangles[4] = 1;
					previewTriangles[5] = 0;
					
					Vector3[] previewVertices = new Vector3[4];
					Rect previewRect;
					
					
					previewRect = new Rect();
					// A preview that fits its slot keeps its pixel size and is centered; a larger
					// one is scaled by its longer side to fit. A square layer bigger than the slot
					// is scaled by its width.
					if (psd.LAYER[i].WIDTH <= rects[slot].width && psd.LAYER[i].HEIGHT <= rects[slot].height)
					{
						previewRect = new Rect(rects[slot].xMin+ (rects[slot].width- psd.LAYER[i].WIDTH) * .5f, rects[slot].yMin + (rects[slot].height - psd.LAYER[i].HEIGHT) * .5f, psd.LAYER[i].WIDTH, psd.LAYER[i].HEIGHT);
						// The preview z is below every layer's z, so previews sit in front of the
						// scene.
						previewVertices[0] = new Vector3(previewRect.xMin, previewRect.yMin, -layersCount - 5);
						previewVertices[1] = new Vector3(previewRect.xMax, previewRect.yMin, -layersCount - 5);
						previewVertices[2] = new Vector3(previewRect.xMin, previewRect.yMax, -layersCount - 5);
						previewVertices[3] = new Vector3(previewRect.xMax, previewRect.yMax, -layersCount - 5);
					}
					else if (psd.LAYER[i].WIDTH  >= psd.LAYER[i].HEIGHT)
					{
						// Example: a 300 px wide layer in a 150 px slot gives scale 0.5, and the
						// height is halved and centered vertically.
						float difScale = rects[slot].width / psd.LAYER[i].WIDTH;
						previewRect = new Rect(rects[slot].xMin, rects[slot].yMin + (rects[slot].height - psd.LAYER[i].HEIGHT * difScale) * .5f, rects[slot].width, psd.LAYER[i].HEIGHT * difScale);
						previewVertices[0] = new Vector3(previewRect.xMin, previewRect.yMin, -layersCount - 5);
						previewVertices[1] = new Vector3(previewRect.xMax, previewRect.yMin, -layersCount - 5);
						previewVertices[2] = new Vector3(previewRect.xMin, previewRect.yMax, -layersCount - 5);
						previewVertices[3] = new Vector3(previewRect.xMax, previewRect.yMax, -layersCount - 5);
					}
					else if (psd.LAYER[i].HEIGHT > psd.LAYER[i].WIDTH)
					{
						float difScale = rects[slot].height / psd.LAYER[i].HEIGHT;
						previewRect = new Rect(rects[slot].xMin + (rects[slot].width - psd.LAYER[i].WIDTH * difScale) * .5f, rects[slot].yMin, psd.LAYER[i].WIDTH * difScale, rects[slot].height);
						previewVertices[0] = new Vector3(previewRect.xMin, previewRect.yMin, -layersCount - 5);
						previewVertices[1] = new Vector3(previewRect.xMax, previewRect.yMin, -layersCount - 5);
						previewVertices[2] = new Vector3(previewRect.xMin, previewRect.yMax, -layersCount - 5);
						previewVertices[3] = new Vector3(previewRect.xMax, previewRect.yMax, -layersCount - 5);
					}
					
					
						Preview preview	= new Preview();
						preview.previewRect		= previewRect;
						preview.slotRect		= rects[slot];
						preview.slotNumber		= slot;
						preview.pr_transform	= _preview.transform;
						// Only the first six previews are shown at first; the rest wait hidden
						// until a shown one is cleared.
						preview.shown			= showPreview;
					
					previewsScale.Add(psd.LAYER[i].NAME, preview);
					
					Vector2[] previewUVs = new Vector2[previewVertices.Length];
					
					previewUVs[0] = new Vector2(0, 0);
					previewUVs[1] = new Vector2(1, 0);
					previewUVs[2] = new Vector2(0, 1);
					previewUVs[3] = new Vector2(1, 1);
					
					previewMesh.name = psd.LAYER[i].NAME + "_mesh";
					previewMesh.vertices = previewVertices;
					previewMesh.triangles = previewTriangles;
					previewMesh.uv = previewUVs;
					previewMesh.RecalculateNormals();
					
					_preview.AddComponent<MeshFilter>().mesh = previewMesh;
					_preview.AddComponent<MeshRenderer>().enabled = showPreview;
					
					_preview.renderer.material = settings.mats[minigameNumber - 1].transparent;
					Texture2D newDarkTex = Instantiate(tex) as Texture2D;
					
					// Making a silhouette of shape we want to find.
					Color[] darkSlider = newDarkTex.GetPixels();
					for (int j = 0; j < darkSlider.Length; j++)
					{
						// Keeps alpha but makes the color grayscale, so the preview is a
						// silhouette until the item is found.
						darkSlider[j].r = darkSlider[j].g = darkSlider[j].b = darkSlider[j].grayscale;
					}
					newDarkTex.SetPixels(darkSlider);
					newDarkTex.Apply();
					newDarkTex.wrapMode = TextureWrapMode.Clamp;
					_preview.renderer.material.mainTexture = newDarkTex;
					_preview.transform.parent = transform;
					
					slot++;
					
					// There are six slots; hidden previews get slot numbers again from 0, and
					// Analyze later moves them into the freed slot.
					if (slot == 6)
					{
						slot = 0;
						showPreview = false;
					}
				}
			}
			_go.transform.parent = transform;
		}
	}
	
	/// <summary>
	/// From stackoverflow, thx again.
	/// Used to change texture from PSD Bright filters into color bright filter.
	///
	/// </summary>
	private Texture2D AdjustBrightness(Texture2D texture, float brightness)
	{
		Texture2D newTexture;
		
		// Manage Null Texture2D
		if (texture == null) 
		{
			print("texture null");
			return null;
		}
		newTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
		
		Color[] pixels = texture.GetPixels();
		float c = settings.brightDivider;
		
		for (int i = 0; i < pixels.Length; i++) {
			// Brightness is clamped to [-1, 1] and the result to [0, 1] per channel; alpha stays
			// the same.
			if (brightness < -1)
				brightness = -1;
			if (brightness > 1)
				brightness = 1;
			
			float r = pixels[i].r + brightness * c;
			float gf = pixels[i].g + brightness * c;
			float b = pixels[i].b + brightness * c;
			
			if (r < 0)	r = 0;
			if (r > 1)	r = 1;
			if (gf < 0)	gf = 0;
			if (gf > 1)	gf = 1;
			if (b < 0)	b = 0;
			if (b > 1)	b = 1;
			pixels[i] = new Color(r, gf, b, pixels[i].a);
		}
		
		newTexture.SetPixels(pixels);
		newTexture.Apply();
		
		newTexture.wrapMode = TextureWrapMode.Clamp;
		
		return newTexture;
	}
	
	[HideInInspector] public int layersCount;
	
	/// <summary>
	/// Called after an item's particle flight ends; its preview frees a slot that the first hidden
	/// preview takes.
	/// </summary>
	public void Analyze(string name)
	{
		
		int left = 0;
		foreach (int i in toFindList.Values) left += i; // What a wonderful line of code!
		
		// Minigame 1 wins through preAnalyze and ShowStick instead.
		if (left == 0 && minigameNumber != 1)
		{
			WinGame();
		}
		
		foreach (KeyValuePair<string, Preview> k in previewsScale)
		{
			if (!k.Value.shown)
			{
				// Shifts the waiting preview on x only by the difference between the two slots'
				// left edges, so the slots are expected to share one row.
				k.Value.pr_transform.Translate(Vector3.left * (k.Value.slotRect.xMin - previewsScale[name].slotRect.xMin));
				
				k.Value.previewRect = new Rect(k.Value.previewRect.xMin - (k.Value.slotRect.xMin - previewsScale[name].slotRect.xMin), k.Value.previewRect.yMin,k.Value.previewRect.width, k.Value.previewRect.height);
				k.Value.slotRect = previewsScale[name].slotRect;
				
				k.Value.shown = true;
				
				k.Value.pr_transform.renderer.enabled = true;
				StartCoroutine(FadeIn(k.Value.pr_transform.renderer));
				
				break;
			}
			else
			{
				// Runs once for each shown preview before a hidden one is found, so the found
				// preview can get several FadeOut coroutines; with none hidden it runs for every
				// entry.
				StartCoroutine(FadeOut(previewsScale[name].pr_transform.renderer));
			}
		}
	}
	
	private IEnumerator FadeOut(Renderer r)
	{
		Color alpha = r.material.color;
		
		float timeElapsed = 0;
		
		while(timeElapsed < 1)
		{
			// Fades over one second, then the preview object is destroyed.
			alpha.a = 1f - timeElapsed / 1;
			r.material.color = alpha;
			yield return null;
			timeElapsed += Time.deltaTime;
		}
		Destroy(r.transform.gameObject);
	}
	
	private IEnumerator FadeIn(Renderer r)
	{
		Color alpha = r.material.color;
		
		float timeElapsed = 0;
		
		while(timeElapsed < 1)
		{
			alpha.a = timeElapsed / 1;
			r.material.color = alpha;
			yield return null;
			timeElapsed += Time.deltaTime;
		}
		
		
	}
	
	public float stickFlyTime = 1;
	public float showDelay = 1;
	
	public AnimationCurve scaleCurve;
	public AnimationCurve flyCurve;
	public AnimationCurve flyUpCurve;
	
	/// <summary>
	/// Easter egg for the first minigame
	/// </summary>

	private IEnumerator ShowStick()
	{
		// The stick flies to the screen center at depth 500 while curves drive its scale and
		// upward arc.
		Vector3 end = Camera.mainCamera.ViewportToWorldPoint(new Vector3(.5f, .5f, 500));
		Transform stick = ((GameObject) Instantiate(stickPrefab, lastObjPos, stickPrefab.transform.rotation)).transform;
		Vector3 start = stick.position;
		float timeElapsed = 0; 
		
		while (timeElapsed < stickFlyTime)
		{
			stick.position = Vector3.Lerp(start, end, timeElapsed / stickFlyTime);
			stick.localScale = Vector3.one * scaleCurve.Evaluate(timeElapsed / stickFlyTime);
			stick.position += Vector3.up * flyUpCurve.Evaluate(timeElapsed / stickFlyTime) * 100;
			yield return null;
			timeElapsed += Time.deltaTime;
		}
		
		stick.position = end;
		Instantiate(stickEffect, stick.position, stickEffect.transform.rotation);
		
		// The win waits until the effect has been shown for showDelay seconds.
		yield return new WaitForSeconds(showDelay);
		WinGame();
		Destroy(stick.gameObject, 2);
		
	}
	
	/// <summary>
	/// A workaround, as when object is removed from the tolist array, it still requires some processing which takes place after the Stick's show.
	/// </summary>
	
	public void preAnalyze()
	{
		int left = 0;
		foreach (int i in toFindList.Values) left += i; // What a wonderful line of code!
		
		print("Left: " + left);
		if (left <= 0)
		{
			if (minigameNumber == 1)
			{
				StartCoroutine("ShowStick");
			}
			else
			{
				WinGame();
			}
		}
	}
	
	//Click stuff
	
	/// <summary>
	/// If pause is disabled, all the important logic happens here
	/// </summary>
	[HideInInspector] private float lastClickTime;
	
	private void Update() 
	{
		if (!Game.paused) 
		{
			if(minigameNumber == 3)
			{
				// The magic loss is frame-rate independent; at 3 per second a full 100 lasts about
				// 33 seconds with no finds.
				magicLine.MinusMagic(Time.deltaTime * magicLineEmptySpeed);
				// This check runs every frame, but LooseGame pauses the game, so Update stops
				// after the first call.
				if (magicLine.CountMagic <= 0)
				{
					// loose after this time
					LooseGame();
					
				}
			}
			
			//HINTS
			if (!canUseHint) 
			{
				noHintCounter += Time.deltaTime;
				
				if (noHintCounter >= settings.noHintTime) 
				{
					canUseHint = true;
					noHintCounter = 0;
				}
			}
			
			// If we are trying to click too often
			if (!canClick) 
			{
				noclickCounter += Time.deltaTime;
				
				if (noclickCounter > settings.cantClickTime) 
				{
					canClick = true;
					
					settings.cursor.ChangeToForbidCursor(false);
					
					noclickCounter = 0;
				}
			}
			
			// auch M1, left Mouse button.
			if (Input.GetMouseButtonDown(0)) 
			{
				clicks++;
				Ray ray	= Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit[] hits = Physics.RaycastAll(ray, 1000);
				Vector2 textureHit = new Vector2();
				
				if (canClick)
				{
					foreach (RaycastHit hit in hits) 
					{
						// hmm, wait, we hit the hint (it is 2d, just some mock-up) we just skip
						
						if (hit.transform.name == "Hint" || hit.transform.tag == "Button3d")
						{
							return;
						}
						
						// if it is an interactive object
						
						HiddenObject ho = hit.transform.GetComponent<HiddenObject>();
						
						if (ho != null) 
						{
							// we need the texture to check alpha of pixels.
							
							Texture2D texture	= hit.transform.renderer.material.mainTexture as Texture2D;
							// Turns the hit UV into pixel coordinates so clicks on the transparent
							// parts of a quad do not count; the texture must be readable.
							textureHit			= new Vector2(hit.textureCoord.x * texture.width, hit.textureCoord.y * texture.height);
							
							// texture is readable, so we check the pixel
							
							Color col			= texture.GetPixel((int)textureHit.x, (int)textureHit.y);
							
							// if it is opaque enough.
							
							if (col.a > 0.05f) 
							{
								// Final check, we don't want the sphere to be removed if the preview is not in place yet.
								if (!previewsScale[ho.name].pr_transform.renderer.enabled)
								{
									return;
								}
								
								ho.Poof(hit.point - Vector3.forward * 10);
								// The stick starts 200 units nearer the camera than the hit point.
								lastObjPos = hit.point - Vector3.forward * 200;
								
								clicks = 0;
								
							// this is workaround for easter egg minigame
								if(minigameNumber == 1) preAnalyze();
								magicLine.AddMagic(100f);
								break;
							}
						}
					}
				}
				else
				{
					Instantiate(settings.overclickEffect, Camera.main.ScreenToWorldPoint(Input.mousePosition) + new Vector3(0, 0, 5), Quaternion.identity);
					soundCtrl.PlaySound("hidden_not_correct", Camera.main.ScreenToWorldPoint(Input.mousePosition), null, true);
				}
				
				// The first click of a burst starts the timer; more than clicksToForbid clicks
				// within timeBeforeForbid seconds lock clicking for cantClickTime seconds.
				if (clicks == 1) 
				{
					lastClickTime = Time.time;
				}
				
				if (Time.time - lastClickTime < timeBeforeForbid) 
				{
					if (clicks > clicksToForbid) 
					{
						canClick = false;
						
						settings.cursor.ChangeToForbidCursor(true);
						clicks = 0;
					}
				}
				else 
				{
					clicks = 0;
				}
			}
			
		}

	}
	
	#region Pause 
	
	private float noclickCounter = 0;
	
	public float timeBeforeForbid= 1;
	public int clicksToForbid	= 3;
	
	private bool showPreview	= true;
	private bool canClick		= true;
	
	// It counts how many times we clicked
	private int clicks;
	#endregion
	
	public Transform flyinHintPrefab;
	public float	 flyTime = 1;
	public AnimationCurve speedCurve;
	public AnimationCurve YCurve;

	
	#region Hint
	
	/// <summary>
	/// Places a hint - flying finger pointer.
	/// we check if we have at least one unique object to hint 
	/// and if there is no other hint on scene (in case of mass hint ussing)
	/// </summary>
	
	private void Hint()
	{
		canUseHint = false;
		List<Vector3> hints = new List<Vector3>();
		
		foreach (string key in toFindList.Keys)
			{
				// Only items with finds left and a visible preview can be hinted.
				if (toFindList[key] > 0 && previewsScale[key].shown)
				{
					// GameObject.Find gives only the first object with that name, so items with
					// the same name all point to one copy.
					Collider objCollider = GameObject.Find(key).GetComponent<Collider>();
					if (objCollider != null) hints.Add(objCollider.bounds.center - Vector3.forward);
				}
			}
		
		if (hints.Count > 0)
		{
			// The finger always starts at the first help button found in the scene.
			Vector3 start = helpButtons[0].transform.position;
			Vector3 end = hints[Random.Range(0, hints.Count)];
			StartCoroutine(Fly(start, end));
		}
	}
	
	private IEnumerator Fly(Vector3 start, Vector3 end)
	{
		Transform hintObject = Instantiate(flyinHintPrefab) as Transform;
		
		hintObject.position = start;
		
		float timeElapsed = 0;
		
		while(timeElapsed < flyTime)
		{  
			hintObject.position = Vector3.Lerp(start, end, speedCurve.Evaluate(timeElapsed / flyTime)) + new Vector3(0, YCurve.Evaluate(timeElapsed / flyTime) * 100, 0);
			
			yield return null;
			timeElapsed+=Time.deltaTime;
		}
		
		Destroy(hintObject.gameObject);
		
		Instantiate(settings.hintPrefab, end, Quaternion.identity);
		
		soundCtrl.PlaySound("hint", end, null);
	}
	#endregion
}
