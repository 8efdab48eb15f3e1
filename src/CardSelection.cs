/*
 * Runs the card-matching minigame: it watches mouse clicks on cards and flips them in pairs. On a
 * match it destroys both cards, sends a magic effect to a random bulb and counts down the cards
 * left. Outside minigame 1, a magic line drains while selection is enabled and is topped up by
 * matches; emptying it loses the game, and clearing all cards wins it. Click handling and card
 * animations are coroutines that share the hit field and the revealedCards list, and the static
 * canSelect, which CardReveal toggles, gates selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardSelection : MonoBehaviour {
	
	// At start hides the magic line in the first minigame. Counts time. On a match, chooses random bulb and adds magic to it
	// When victory - shows the map. When game over - shows the lose dialogue
	
	public RaycastHit hit;
	
	public float flyTime = 2f;
	public float revealTime = 0.5f;
	public List<Transform> revealedCards = new List<Transform>();
	public GameObject particlePoof;
	public GameObject flyinMagic;
	public Vector3 gravity;
	public float scaleFactor = 1.1f;
	public float crumbleFadeTime = 1f;
	
	public int cardsLeft = 20;
	public float magicLineEmptySpeed = 1;
	public AnimationCurve magicFlyCurve;
	public AnimationCurve magicSpeedCurve;
	private List<BulbWithMagic> bulbs = new List<BulbWithMagic>();
	private Vector3[] bulbPositions = new Vector3[3];
	
	/// <summary>
	/// Counts cards that have finished their opening show; CardReveal waits for it to reach
	/// cardsLeft.
	/// </summary>
	public static int ready;
	private bool oneCardOpened = false;
	public AnimationCurve revealCurve;
	public AnimationCurve scaleCurve;
	public AnimationCurve flyCurve;
	public AnimationCurve speedCurve;
	
	public Transform crumblePrefab;
	
	private Vector3 gravBackup;
	private SoundControl sound;
	
	private MagicLineShaking magicLine;
	
	public static bool canSelect;
	
	public static CardSelection singleton;
	public static int minigameNumber = 1;
	
	public float magic2add = 10;
	
	private void Awake() {
		singleton = this;
	}
	
	//---------------------------------------------------------------
	private void Start () {
		magicLine = FindObjectOfType(typeof(MagicLineShaking)) as MagicLineShaking;
		magicLine.AddMagic(100);
		
		gravBackup = Physics.gravity;
		// Gravity is swapped for this scene's value, and GameWon and GameLost restore it.
		Physics.gravity = gravity;
		
		sound = FindObjectOfType(typeof(SoundControl)) as SoundControl;
		
		Game.paused = false;
		ready = 0;
		bulbs.AddRange(FindSceneObjectsOfType(typeof(BulbWithMagic)) as BulbWithMagic[]);
		for (int i = 0; i < bulbPositions.Length; i++) {
			// Needs at least three BulbWithMagic objects in the scene; these positions are kept
			// for GameWon even after bulbs leave the pool.
			bulbPositions[i] = bulbs[i].transform.position;
		}
		
		if (minigameNumber == 1) {
			magicLine.transform.parent.gameObject.SetActiveRecursively(false);
		}
		
		StartCoroutine("MainCycle");
	}
	
	private IEnumerator MainCycle() {
		while (true) {
			if ((!Game.paused) && (canSelect)) {
				if (!Camera.main) {
					yield break;
				}
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				if (Input.GetMouseButtonDown(0) && Physics.Raycast(ray, out hit, 2000) && hit.transform.tag == "Cards") {
					// The first unopened card starts a pair and the next different one completes
					// it; clicking an already revealed card does nothing. Each coroutine reads
					// hit.transform before its first yield, so a later click cannot change which
					// card it works on.
					if (!revealedCards.Contains(hit.transform) && !oneCardOpened) {
						oneCardOpened = true;
						revealedCards.Add(hit.transform);
						StartCoroutine("revealCardOne");
					}
					else if (!revealedCards.Contains(hit.transform)) {
						revealedCards.Add(hit.transform);
						StartCoroutine("revealCardTwo");
						oneCardOpened = false;
					}
				}
				yield return null;
			}
			else {
				yield return null;
			}
		}
	}
	
	// Counting time
	private void Update() {
		if ((minigameNumber != 1) && (canSelect) && (!Game.paused)) {
			// Each frame the drain is Time.deltaTime times magicLineEmptySpeed, halved once
			// CountMagic is 20 or less; with a speed of 1 at 60 fps that is about 0.017 per frame,
			// then about 0.008.
			if (magicLine.CountMagic > 20)
				magicLine.MinusMagic(Time.deltaTime * magicLineEmptySpeed);
			else
				magicLine.MinusMagic(Time.deltaTime * magicLineEmptySpeed * 0.5f);
			if (magicLine.CountMagic <= 0) {
				// GameLost clears canSelect, which stops further draining and repeated calls.
				GameLost();
			}
		}
	}
	
	private IEnumerator revealCardOne() {
		Transform matchOne = hit.transform;
		sound.PlaySound("block_select", matchOne.position, null);
		
		Vector3 angle = matchOne.eulerAngles;
		Vector3 scale = matchOne.localScale;
		for (float t = 0; t < revealTime;) {
			matchOne.eulerAngles = Vector3.Lerp(angle, angle + Vector3.left * 180.0001f, revealCurve.Evaluate(t / revealTime));
			matchOne.localScale = Vector3.Lerp(scale, scale * scaleFactor, scaleCurve.Evaluate(t / revealTime));
			if (!Game.paused)
				t += Time.deltaTime;
			yield return null;
		}
		matchOne.eulerAngles = angle + Vector3.left * 180;
		matchOne.localScale = scale * scaleFactor;
	}
	
	private IEnumerator revealCardTwo() {
		
		
		
		// Cards are appended in click order, so the partner of the second card is the entry just
		// before it.
		int index = revealedCards.IndexOf(hit.transform);
		
		Transform matchOne = revealedCards[index - 1];
		Transform matchTwo = revealedCards[index];
		
		sound.PlaySound("block_select", matchOne.position, null);
		
		Vector3 matchTwoAngle = matchTwo.eulerAngles;
		Vector3 matchTwoScale = matchTwo.localScale;
		for (float t = 0; t < revealTime;) {
			matchTwo.eulerAngles = Vector3.Lerp(matchTwoAngle, matchTwoAngle + Vector3.left * 180.0001f, revealCurve.Evaluate(t / revealTime));
			matchTwo.localScale = Vector3.Lerp(matchTwoScale, matchTwoScale * scaleFactor, scaleCurve.Evaluate(t / revealTime));
			if (!Game.paused)
				t += Time.deltaTime;
			yield return null;
		}
		matchTwo.eulerAngles = matchTwoAngle + Vector3.left * 180;
		matchTwo.localScale = matchTwoScale * scaleFactor;
		
		if (matchOne.name == matchTwo.name) {
			yield return new WaitForSeconds(0.1f);
			
			// Minigame 1 keeps its magic line hidden, so only later minigames add to it on a
			// match.
			if (minigameNumber != 1) {
				magicLine.AddMagic(magic2add);
			}
			
			Transform crumble1 = Instantiate(crumblePrefab, matchOne.position, matchOne.rotation) as Transform;
			Transform crumble2 = Instantiate(crumblePrefab, matchTwo.position, matchTwo.rotation) as Transform;
			
			Transform magicFly = (Instantiate(flyinMagic, (matchOne.position + matchTwo.position) / 2, Quaternion.identity) as GameObject).transform;
			
			foreach (Transform t in crumble1) {
				t.renderer.materials = matchOne.renderer.materials;
			}
			// Destroying the root also removes the card's parent object; Destroy takes effect at
			// the end of the frame, so the cards' positions can still be read below.
			Destroy(matchOne.root.gameObject);
			StartCoroutine(FadeParts(crumble1));
			
			foreach (Transform t in crumble2) {
				t.renderer.materials = matchTwo.renderer.materials;
			}
			Destroy(matchTwo.root.gameObject);
			StartCoroutine(FadeParts(crumble2));
			
			GameObject poofOne = Instantiate (particlePoof, matchOne.transform.position, Quaternion.identity) as GameObject;
			GameObject poofTwo = Instantiate (particlePoof, matchTwo.transform.position, Quaternion.identity) as GameObject;
			Destroy(poofOne, 3.5f);
			Destroy(poofTwo, 3.5f);
			
			sound.PlaySound("dynamite_explode", matchOne.position, null);
			
			// magic count / magic fly
			int rand = Random.Range(0, bulbs.Count);
			BulbWithMagic currentBulb = bulbs[rand];
			// A bulb that this gain will fill is removed from the pool first, so later matches go
			// to other bulbs. The last one stays: Hard has 20 matches, three bulbs hold 15.
			if (currentBulb.GetMana() + 20 >= 100 && bulbs.Count > 1)
				bulbs.RemoveAt(rand);
			
			// The bulb gains its 20 mana only after the flight effect arrives, and the card count
			// drops a second later, so the win check waits for both.
			yield return StartCoroutine(MagicFlight(magicFly.position, currentBulb.position, magicFly));
			currentBulb.AddMana(20);
			Instantiate(particlePoof, currentBulb.position, Quaternion.identity);
			
			yield return new WaitForSeconds(1f);
			cardsLeft -= 2;
			if (cardsLeft == 0) {
				StartCoroutine("GameWon");
			}
		}
		else {
			Vector3 angle1 = matchOne.eulerAngles;
			Vector3 scale1 = matchOne.localScale;
			Vector3 angle2 = matchTwo.eulerAngles;
			Vector3 scale2 = matchTwo.localScale;
			for (float t = 0; t < revealTime;) {
				matchOne.eulerAngles = Vector3.Lerp(angle1, angle1 - Vector3.left * 180.0001f, revealCurve.Evaluate(t / revealTime));
				matchOne.localScale = Vector3.Lerp(scale1, scale1 / scaleFactor, scaleCurve.Evaluate(t / revealTime));
				matchTwo.eulerAngles = Vector3.Lerp(angle2, angle2 - Vector3.left * 180.0001f, revealCurve.Evaluate(t / revealTime));
				matchTwo.localScale = Vector3.Lerp(scale2, scale2 / scaleFactor, scaleCurve.Evaluate(t / revealTime));
				if (!Game.paused)
					t += Time.deltaTime;
				yield return null;
			}
			matchOne.eulerAngles = angle1 + Vector3.left * 180;
			matchOne.localScale = scale1 / scaleFactor;
			matchTwo.eulerAngles = angle2 + Vector3.left * 180;
			matchTwo.localScale = scale2 / scaleFactor;
		}
		// Removes the oldest two entries, which are this pair as long as pairs finish in the order
		// they were opened.
		revealedCards.RemoveRange(0, 2);
	}
	
	private IEnumerator MagicFlight(Vector3 start, Vector3 end, Transform obj) {
		// The flight eases from start to end by magicSpeedCurve and arcs forward by up to 100
		// units via magicFlyCurve.
		for (float t = 0;t < flyTime;) {
			obj.position = Vector3.Lerp(start, end, magicSpeedCurve.Evaluate(t / flyTime));
			obj.position += Vector3.forward * 100f * magicFlyCurve.Evaluate(t / flyTime);
			yield return null;
			t += Time.deltaTime;
		}
		// The effect stops emitting and its first and third children are hidden, then it is
		// destroyed three seconds later; it needs at least three children.
		obj.GetComponentInChildren<ParticleEmitter>().emit = false;
		obj.GetChild(0).renderer.enabled = false;
		obj.GetChild(2).renderer.enabled = false;
		Destroy(obj.gameObject, 3f);
	}
	
	private IEnumerator FadeParts(Transform root) {
		Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
		Material[][] mats = new Material[renderers.Length][];
		for (int i = 0; i < renderers.Length; i++) {
			mats[i] = renderers[i].materials;
		}
		// Start colours are taken from the first renderer's first two materials and applied to
		// every renderer, so each renderer needs at least two materials.
		Color start1 = mats[0][0].color;
		Color finish1 = start1;
		finish1.a = 0;
		
		Color start2 = mats[0][1].color;
		Color finish2 = start2;
		finish2.a = 0;
		
		// Alpha falls linearly to 0 over crumbleFadeTime; with 1 second, at half a second the
		// alpha is half its start.
		for (float t = 0; t < crumbleFadeTime; t += Time.deltaTime) {
			for (int i = 0; i < renderers.Length; i++) {
				mats[i][0].color = Color.Lerp(start1, finish1, t / crumbleFadeTime);
				mats[i][1].color = Color.Lerp(start2, finish2, t / crumbleFadeTime);
			}
			yield return null;
		}
		Destroy(root.gameObject);
	}
	
	private void GameWon() {
		canSelect = false;
		Game.paused = true;
		// Uses the positions captured in Start, so bulbs removed from the pool still get a poof.
		for (int i = 0; i < bulbPositions.Length; ) {
			Instantiate(particlePoof, bulbPositions[i++], Quaternion.identity);
		}
		Physics.gravity = gravBackup;
		PuzzlePicture.singleton.ShowMap();
		UIControl3D[] objects = FindObjectsOfType(typeof(UIControl3D)) as UIControl3D[];
		for (int i = 0; i < objects.Length;) {
			objects[i++].SetEnabled(false);
		}
	}
	
	private void GameLost() {
		canSelect = false;
		Game.paused = true;
		Physics.gravity = gravBackup;
		GenericMinigameLogic.I.LoseDialogue();
	}
}
