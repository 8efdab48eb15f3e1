using UnityEngine;

/// <summary>
/// Builds a 5-row grid with rows columns, pairs the faces, shuffles the slots and spawns each card
/// far off-grid so it flies in.
/// </summary>
public class CardGenerator : MonoBehaviour {
	
	// This class generates array of both values and cards, shuffles it then instantiate
	// Also it instantiates empty GameObjects (move pointers). Cards are set to move to pointers one by one
	// To make it more amusing
	
	public Difficulty difficulty;
	
	private int rows = 4; //per side. 4, 6 or 8
	
	private Vector3 usedCardLocation = new Vector3(0, 0, 0);
	
	private GameObject[] cardPrefabs;
	
	public GameObject cardPrefab;
	public GameObject parentPrefab;
	
	private Vector3 grav_temp;
	public Vector2[] atlasElements;
	public Vector2[] shirtElements;
	
	public static CardGenerator singleton = null;
	
	private void Awake() {
		singleton = this;
	}
	
	private void Start () {
		if (difficulty == Difficulty.Normal) {
			rows = 6;
		}
		if (difficulty == Difficulty.Hard) {
			rows = 8;
		}
		
		// Must run before any card reports ready, because CardReveal waits until ready equals
		// cardsLeft.
		CardSelection.singleton.cardsLeft = rows * 5;
		
		Vector3[] cardSetPositions = new Vector3[5 * rows];
		atlasElements = new Vector2[5 * rows];
		shirtElements = new Vector2[5 * rows];
		
		int index = 0;
		// j runs 2 down to -2, giving five rows 110 units apart, so 5 * rows slots in all.
		for (int j = 2; j > -3; j--) {
			for (int i = 0; i < rows; i++) {
				cardSetPositions[index++] = new Vector3((i*110) - 150, 0, (j*110) + 80);
			}
		}
		
		// Only the first half gets entries; card i uses entry i / 2, so cards 2k and 2k+1 share a
		// face and form a pair.
		for (int i = 0; i < (5 * rows)/2; i++) {
			// A 4x4 atlas: entry 5 gives (0.25, 0.25).
			atlasElements[i] = new Vector2((i % 4) * 0.25f, (i / 4) * 0.25f);
			shirtElements[i] = new Vector2((i % 2) * 0.5f, (i / 2) * 0.5f);
		}
		
		//Card teleportation array
		Vector3[] cardSetStartPositions = new Vector3[5*rows] ;
		
		for (int i = 0; i < cardSetPositions.Length; i++) {
			Vector3 modifier = new Vector3();
			if (Random.value >= 0.5f)
				modifier.x = -Random.Range(1100, 1300);
			else
				modifier.x = Random.Range(1100, 1300);
			modifier.y = Random.Range(500, 700);
			modifier.z = Random.Range(-500, 700);
			// The start offset is computed from the unshuffled slot, so a card's flight origin
			// does not line up with its final slot.
			cardSetStartPositions[i] = cardSetPositions[i] + modifier;
		}
		
		// shuffling
		for (int i = 0; i < cardSetPositions.Length; i++) {
			// Swaps with any index, not only later ones, so every slot still gets exactly one
			// card.
			int rand = Random.Range(0, cardSetPositions.Length);
			Vector3 temp = cardSetPositions[rand];
			cardSetPositions[rand] = cardSetPositions[i];
			cardSetPositions[i] = temp;
		}
		
		// card instantiation
		for (int i = 0; i < cardSetStartPositions.Length; i++) {
			GameObject go = Instantiate (cardPrefab, new Vector3(0, 0, 0), cardPrefab.transform.rotation) as GameObject;
			CardReveal cardReveal = go.GetComponent<CardReveal>();
			cardReveal.destPosition = cardSetPositions[i];
			go.GetComponent<MeshRenderer>().materials[0].mainTextureOffset = shirtElements[i / 2];
			go.GetComponent<MeshRenderer>().materials[1].mainTextureOffset = atlasElements[i / 2];
			// The face number (the pair number over the atlas's 16 faces) is appended to the name;
			// CardSelection treats two cards as a match when their names are equal.
			go.name += (i / 2) % 16;
			
			GameObject parent = Instantiate(parentPrefab) as GameObject;
			go.transform.parent = parent.transform;
			parent.transform.position = cardSetStartPositions[i];
		}
		// Removes only this component; the spawned cards remain.
		Destroy(this);
	}
}
