/*
 * Runs a cube-pushing puzzle level. Start builds a GameLogic that turns the tagged floor, cube and
 * placement objects into a NodeManager grid, then GatherLevel launches their Flyer arrival
 * animations in three timed waves. After the waves, Update raycasts the mouse to pick a cube face
 * and shows a push arrow on the cell where the player would stand; a click puts the player there
 * and queues the push. While no push is in progress, CheckLevelStatus declares a win once no
 * object is tagged "cube" and a loss once any cube can no longer be cleared. Other components
 * reach this instance and its GameLogic through the static getters.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Game : MonoBehaviour
{
	public static int minigameNumber = 1;
	/// <summary>
	/// The T_ states mean the outcome is known but its sound has not played yet; Update moves them
	/// to the final states after a delay.
	/// </summary>
	private enum LevelState
	{
		LS_INPROGRESS, //in progress
		LS_T_COMPLETED, // level completed
		LS_T_FAILED, // level failed
		LS_COMPLETED, // level completed + won sound played
		LS_FAILED, // level failed + lost sound played
		LS_TOTAL,
	};

	public static bool paused;
	public Transform player; // the visual main player-character
	public Transform pushArrow; // an arrow that show the moving direction
	public Transform blockedArrow; // an arrow that show the moving direction
	public Transform movableCube; // movable cube instance
	public Transform unmovableCube; // unmovable cube instance
	public Transform floorCell; // floor tile
	public AudioClip tilesArrived, cubesArrived, placementsArrived;  // UI placements sound
	public AudioClip wonSound, lostSound;			// minigame won|lost sound

	/// <summary>
	/// Level time at which completion was detected; Update waits 2 s past it before the won sound.
	/// </summary>
	private float completedTime = 0; // for completed level viz

	/// <summary>
	/// With cellSize.x = 100 and the default 25, a hit must lie at least 100*(0.5-0.25) = 25 units
	/// from the cube centre along the push axis, or the pick is dropped.
	/// </summary>
	public float PickPercent = 25; // percent of square's side where cube can be selected

	private Transform MouseOverObject;

	private int targetCellX, targetCellZ; // target Cell to move player (independs of occupie if any)
	
	private LevelState levelState = LevelState.LS_INPROGRESS;
		
	/// <summary>
	/// Set in Start and read by MovableCube, PushArrow and Player through the static getters.
	/// </summary>
	private static Game game;
	private static GameLogic logic; // game logic
												 
	/// <summary>
	/// Used as the map size only when the scene has no floor objects; otherwise GameLogic derives
	/// the size from the floors.
	/// </summary>
	Vector2 level_size = new Vector2(10, 10);
	/// <summary>
	/// Far off-screen spot used to park the new player and the pushArrow transform.
	/// </summary>
	Vector3 hideArrowPos = new Vector3(-10000, 100, 0);
	/// <summary>
	/// Index 0, 1 and 2 stand for the floor, cube and placement waves: start delay, then the range
	/// for each object's flight duration.
	/// </summary>
	public float[] startTime = { 0.0f, 1.5f, 2.5f };
	public float[] minTime = { 1.5f, 1.0f, 1.0f };
	public float[] maxTime = { 2.0f, 1.5f, 1.5f };
	/// <summary>
	/// Longest flight drawn per wave in GatherLevel; Update uses it to time the arrival sounds.
	/// </summary>
	float[] maxTimes = new float[3];
	public float globalAngle = 180;
	public float localAngle = 720;

	Transform[] cubes;
	/// <summary>
	/// Until this level time, Update does nothing but the arrival sounds.
	/// </summary>
	float gatherTime = 0;

	public static Game GetGame()
	{
		return game;
	}

	public static GameLogic GetGameLogic() { return logic; }

	/// <summary>
	/// Packs a cell into one int for the visited set. The multiplier is map height plus one, so
	/// distinct in-map cells never collide; for example, with map_size.y = 12, cell (3,5) gives
	/// 3*13+5 = 44.
	/// </summary>
	private int GetCellHashVal(int x, int z)
	{
		return x * (int)(NodeManager.map_size.y + 1) + z;
	}

	void Start()
	{
		Transform[] placements;
		logic = new GameLogic(level_size, movableCube, unmovableCube, floorCell, out placements, out cubes);

		game = this;

		// The prefab reference is replaced by the live copy, which registers itself with GameLogic
		// in its own Start, so logic must exist by then.
		player = (Transform)Instantiate(player, hideArrowPos, new Quaternion(0, 0, 0, 1));

		levelState = LevelState.LS_INPROGRESS;
		GatherLevel();
	}

	/// <summary>
	/// Turns every arrow already on the cell toward rotation and returns the one with the requested
	/// tag if there is one. Otherwise it spawns the requested prefab, and if an arrow of the other
	/// kind sits there, the new one starts from that arrow's angle so the switch looks continuous.
	/// </summary>
	PushArrow FindOrCreateArrow(int cell_x, int cell_z, float rotation, bool isPass)
	{
		GameObject newArrow;
		PushArrow arrow;
		PushArrow oldArrow = null;
		PushArrow oldBlockedArrow = null;
		int tempCellX, tempCellZ;
		float tempRotation;

		string tagName = "arrow";
		if (!isPass) tagName = "arrow_blocked";

		GameObject[] arrows = GameObject.FindGameObjectsWithTag("arrow");
		GameObject[] blockedArrows = GameObject.FindGameObjectsWithTag("arrow_blocked");
		GameObject[] allArrows = new GameObject[arrows.Length + blockedArrows.Length];
		
		for (int i = 0; i < arrows.Length; i++) allArrows[i] = arrows[i];
		for (int i = arrows.Length; i < arrows.Length + blockedArrows.Length; i++)	allArrows[i] = blockedArrows[i - arrows.Length];

		foreach (GameObject ws in allArrows)
		{
			arrow = (PushArrow)ws.GetComponent("PushArrow");

			arrow.GetLocation(out tempCellX, out tempCellZ, out tempRotation);
			if (tempCellX == cell_x && tempCellZ == cell_z)
			{
				// With the wait time zeroed, the arrow starts fading on its next LateUpdate unless
				// SetBlendDirection(1) is called again; Update does that only for the returned
				// arrow.
				arrow.ResetBlendWaitTime();

				if (ws.tag == tagName)
				{
					arrow.Rotate(rotation);
					oldArrow = arrow;
				}
				else
				{
					arrow.Rotate(rotation);
					oldBlockedArrow = arrow;
				}
			}
		}
		if (oldArrow) return oldArrow;

		if (isPass) newArrow = ((Transform)Instantiate(pushArrow, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 1))).gameObject;
		else newArrow = ((Transform)Instantiate(blockedArrow, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 1))).gameObject;

		arrow = (PushArrow)newArrow.GetComponent("PushArrow");

		if (oldBlockedArrow)
		{
			arrow.SetLocation(cell_x, cell_z, oldBlockedArrow.GetCurrentAngle());
			Debug.Log(oldBlockedArrow.GetCurrentAngle() + " " + rotation);
			arrow.Rotate(rotation);
		}
		else
			arrow.SetLocation(cell_x, cell_z, rotation);

		return arrow;
	}

	void Update()
	{
		// Each sound plays once, when level time passes its wave start plus the longest drawn
		// flight; nulling the clip stops replays. Example: cubes start at 1.5 s, so a longest
		// flight of 1.3 s plays cubesArrived at 2.8 s.
		if (tilesArrived != null && Time.timeSinceLevelLoad > startTime[0] + maxTimes[0])
		{
			audio.PlayOneShot(tilesArrived);
			tilesArrived = null;
		}
		if (cubesArrived != null && Time.timeSinceLevelLoad > startTime[1] + maxTimes[1])
		{
			audio.PlayOneShot(cubesArrived);
			cubesArrived = null;
		}
		if (placementsArrived != null && Time.timeSinceLevelLoad > startTime[2] + maxTimes[2])
		{
			audio.PlayOneShot(placementsArrived);
			placementsArrived = null;
		}

		if (Time.timeSinceLevelLoad < gatherTime)
			return;

		if (levelState == LevelState.LS_T_COMPLETED)
		{
			if (Time.timeSinceLevelLoad - completedTime > 2.0f)
			{
				levelState = LevelState.LS_COMPLETED;
				audio.PlayOneShot(wonSound);
			}
			return; //don't do anything while splash is on the screen
		}
		else if (levelState == LevelState.LS_T_FAILED)
		{
			// Failure waits only 1 s past completedTime before the lost sound.
			if (Time.timeSinceLevelLoad - completedTime > 1.0f)
			{
				levelState = LevelState.LS_FAILED;
				audio.PlayOneShot(lostSound);
			}
			return; //don't do anything while splash is on the screen
		}
		else if (levelState == LevelState.LS_COMPLETED || levelState == LevelState.LS_FAILED)
			return;

		int cursorShiftX, cursorShiftZ;
		MouseOverObject = GetSelectedCubeAndPushDir(out cursorShiftX, out cursorShiftZ);
		
		pushArrow.position = hideArrowPos;

		Player player = (Player)this.player.GetComponent("Player");

		if (MouseOverObject != null && !player.isPushing())
		{
			// cursorShift points from the hit toward the cube centre. A cursor on the cube's west
			// face gives (1,0): the player goes to the cell west of the cube and the cube moves
			// one cell east.
			Node clickedNode = logic.MakeNode(MouseOverObject.transform.position);

			Node pushNode = NodeManager.GetNode(clickedNode.column + cursorShiftX, clickedNode.row + cursorShiftZ);
			Node shiftNode = NodeManager.GetNode(clickedNode.column - cursorShiftX, clickedNode.row - cursorShiftZ);
			
			float rotation = 0;
			// Arrow yaw for each push direction: +x 270, -x 90, +z 180, -z 0.
			if (cursorShiftX == 1) rotation = 270;
			if (cursorShiftX == -1) rotation = 90;
			if (cursorShiftZ == 1) rotation = 180;
			if (cursorShiftZ == -1) rotation = 0;

			// An arrow appears only if the player's cell is free; its blocked or pass prefab
			// follows whether the cube's target cell is free.
			if (shiftNode.IsPass())
			{
				PushArrow arrow = FindOrCreateArrow(shiftNode.column, shiftNode.row, rotation, pushNode.IsPass());
				arrow.SetBlendDirection(1);

				// The player jumps straight to shiftNode; Push only queues the cube, and
				// Player.UpdateMove starts the motion on its next Update.
				if (pushNode.IsPass() && Input.GetMouseButtonDown(0))
				{
					logic.GetPlayer().Move(shiftNode);
					logic.GetPlayer().Push(MouseOverObject);
				}
			}
		}

		// Skipped during a push, so cubes are judged only on settled cells.
		if (!player.isPushing())
			CheckLevelStatus();
	}

	/// <summary>
	/// Returns the cube under the cursor and a one-axis push direction in deltaX/deltaZ. It returns
	/// null if the ray also hits the menu window collider, hits no usable cube, or lands too near
	/// the cube centre.
	/// </summary>
	Transform GetSelectedCubeAndPushDir(out int deltaX, out int deltaZ)
	{
		deltaX = deltaZ = 0;

		Vector3 pushDirection = new Vector3(0, 0, 0);

		Ray ray = Camera.allCameras[0].ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		Transform clickedCube = null;
		float currentDist = 10000;

		RaycastHit[] resOfRay = Physics.RaycastAll(ray);

		int number = 0;

		bool isMainWindow = true;

		for (int q = 0; q < resOfRay.Length; q++)
		{
			if (resOfRay[q].transform.name == "menu_window_collider") isMainWindow = false;
		}

		if (!isMainWindow) return null;

		for (int r = 0; r < resOfRay.Length; r++)
		{
			if (resOfRay[r].transform.CompareTag("cube"))
			{
				int tempCellX, tempCellZ;
				logic.MakeCellPos(resOfRay[r].transform.position, out tempCellX, out tempCellZ);

				int tempVisorCellX, tempVisorCellZ;
				logic.MakeCellPos(resOfRay[r].point, out tempVisorCellX, out tempVisorCellZ);

				// A hit is dropped only when its point's cell differs from the cube's cell on both
				// axes.
				if (tempVisorCellX != tempCellX && tempVisorCellZ != tempCellZ) continue;

				number++;

				float dist = (resOfRay[r].point - resOfRay[r].transform.position).magnitude;
				 
				// Among the kept hits, the one whose hit point lies closest to its own cube's
				// centre wins.
				if (dist < currentDist)
				{
					clickedCube = resOfRay[r].transform;
					hit = resOfRay[r];
					currentDist = dist;
				}		
			}
		}

		if (clickedCube)
		{
			pushDirection = clickedCube.transform.position - hit.point;
			pushDirection.y = 0;

			Vector3 cellSize = logic.GetCellSize();
			Vector3 basePoint = pushDirection;

			pushDirection.Normalize();

			// The larger horizontal component picks the axis; ties go to z.
			if (Mathf.Abs(pushDirection.x) > Mathf.Abs(pushDirection.z))
			{
				deltaX = pushDirection.x > 0 ? 1 : -1;

				// Example: a hit 20 units off centre on x is under the 25 threshold and returns
				// null, although deltaX stays set; at 30 units the cube is kept.
				if (Mathf.Abs(basePoint.x) < cellSize.x * (0.5f - PickPercent / 100.0f))
					clickedCube = null;
			}
			else
			{
				deltaZ = pushDirection.z > 0 ? 1 : -1;
				
				if (Mathf.Abs(basePoint.z) < cellSize.z * (0.5f - PickPercent / 100.0f))
					clickedCube = null;
			}
		}

		return clickedCube;
	}

	/// <summary>
	/// Placed cubes lose their "cube" tag in MovableCube.Teleport, so zero tagged cubes means every
	/// cube has been placed. Otherwise the first cube found deadly blocked fails the level and
	/// opens the lose dialogue.
	/// </summary>
	public void CheckLevelStatus()
	{
		GameObject[] cubes = GameObject.FindGameObjectsWithTag("cube");

		if (cubes.Length == 0)
		{
			levelState = LevelState.LS_T_COMPLETED;
			completedTime = Time.timeSinceLevelLoad;

			// Completion also reveals the map through PuzzlePicture.singleton and disables every
			// UIControl3D.
			PuzzlePicture.singleton.ShowMap();

			UIControl3D[] objs = FindObjectsOfType(typeof(UIControl3D)) as UIControl3D[];
			for(int o = 0; o < objs.Length; o++)
			{
				objs[o].SetEnabled(false);
			}
			return;
		}

		this.cubes = new Transform[cubes.Length];
		for (int q = 0; q < cubes.Length; q++)
		{
			this.cubes[q] = cubes[q].transform;
		}

	

		for (int i = 0; i < this.cubes.Length; i++)
		{
			if (IsDeadlyBlocked(this.cubes[i].position))
			{
				levelState = LevelState.LS_T_FAILED;
				GenericMinigameLogic.I.LoseDialogue();
				break;
			}
		}
	}

	/// <summary>
	/// Returns the first "placement"-tagged object in the same cell as pos, else null; used
	/// placements are untagged, so they no longer match.
	/// </summary>
	public GameObject GetPlacement(Vector3 pos)
	{
		int tempCellX, tempCellZ, cell_x, cell_z;
		logic.PositionToCell(pos, out tempCellX, out tempCellZ);

		GameObject[] teleports = GameObject.FindGameObjectsWithTag("placement");

		for (int i = 0; i < teleports.Length; i++)
		{
			logic.PositionToCell(teleports[i].transform.position, out cell_x, out cell_z);

			if (cell_x == tempCellX && cell_z == tempCellZ)
				return teleports[i];
		}

		return null;
	}

	/// <summary>
	/// Picks the "teleport" object with the smallest z; with none it returns null, and z at or
	/// above 10000 is never chosen. Teleport untags each teleport it uses, so repeated calls move
	/// on to the next one.
	/// </summary>
	public GameObject GetLowestTeleport()
	{
		float minZ = 10000;
		GameObject lowest = null;
		GameObject[] teleports = GameObject.FindGameObjectsWithTag("teleport");

		for (int i = 0; i < teleports.Length; i++)
		{
			if(teleports[i].transform.position.z < minZ)
			{
				minZ = teleports[i].transform.position.z;
				lowest = teleports[i];
			}
		}

		return lowest;
	}

	/// <summary>
	/// Decides whether a cell can still be cleared: 0 (free) is true and 1 (wall) is false. A cube
	/// (2) passes if both neighbours on one axis are free, since a push needs a cell to stand on
	/// and one to move into; otherwise it recurses, counting a neighbour cube as free if it can
	/// itself be cleared.
	/// </summary>
	public bool IsCellPassable(int x, int z, HashSet<int> checkedCells)
	{
		if (NodeManager.GetNode(x, z).PassAbility == 0) return true;
		if (NodeManager.GetNode(x, z).PassAbility == 1) return false;
		
		// Cells already on the current path count as blocked, which ends loops between
		// neighbouring cubes.
		if (checkedCells.Contains(GetCellHashVal(x, z))) return false;
		
		if (NodeManager.GetNode(x, z).PassAbility == 2)
		{
			// Example: a cube at (3,5) with walls at (2,5) and (3,4) fails both pairs here and,
			// after recursion, both neighbour pairs too, so it is a dead corner.
			if ((NodeManager.IsNodePass(x - 1, z) && NodeManager.IsNodePass(x + 1, z)) || (NodeManager.IsNodePass(x, z - 1) && NodeManager.IsNodePass(x, z + 1)))
				return true;
			
			// Marked before recursing, so a neighbour that leads back here sees it as blocked.
			checkedCells.Add(GetCellHashVal(x, z));

			bool[] neighbours = new Boolean[4];

			neighbours[0] = IsCellPassable(x, z + 1, checkedCells);
			neighbours[1] = IsCellPassable(x + 1, z, checkedCells);
			neighbours[2] = IsCellPassable(x, z - 1, checkedCells);
			neighbours[3] = IsCellPassable(x - 1, z, checkedCells);

			if ((neighbours[0] && neighbours[2]) || (neighbours[1] && neighbours[3]))
				return true;

			return false;
		}

		return true;
	}

	public bool IsDeadlyBlocked(Vector3 pos)
	{
		int x, z;
		logic.MakeCellPos(pos, out x, out z);
		// Each cube gets a fresh visited set, so earlier checks do not affect it.
		HashSet<int> checkedCells = new HashSet<int>();

		return !IsCellPassable(x, z, checkedCells);
	}

	/// <summary>
	/// Each Flyer in the floor, cube and placement groups gets random angles and a duration from
	/// its group's range, starting startTime[type] from now; only floors rotate.
	/// </summary>
	void GatherLevel()
	{
		int type = 0;
		string[] names = { "floor", "cube", "placement" };

		for (int n = 0; n < names.Length; n++)
		{
			bool rotateFlyers = true;
			if (n > 0) rotateFlyers = false;

			GameObject[] gb = GameObject.FindGameObjectsWithTag(names[n]);

			for (int i = 0; i < gb.Length; i++)
			{
				Flyer flyer = (Flyer)gb[i].GetComponent("Flyer");
				if (flyer)
				{
					float angle1 = UnityEngine.Random.Range(-globalAngle, globalAngle);
					float angle2 = UnityEngine.Random.Range(-globalAngle, globalAngle);
					float localAngle = UnityEngine.Random.Range(-this.localAngle, this.localAngle);
					float needTime = UnityEngine.Random.Range(minTime[type], maxTime[type]);
					
					if (needTime > maxTimes[type])
						maxTimes[type] = needTime;

					flyer.Initialize(Time.timeSinceLevelLoad + startTime[type], Time.timeSinceLevelLoad + startTime[type] + needTime, rotateFlyers, angle1, angle2, localAngle, i);
				}
			}

			type++;
		}

		// Uses the configured maxTime, not the drawn maxTimes, so every placement flight has ended
		// by then: 0 + 2.5 + 1.5 = 4.0 s with the defaults.
		gatherTime = Time.timeSinceLevelLoad + startTime[2] + maxTime[2];
	}
}

public class GameLogic
{
	/// <summary>
	/// Cells are 100 units on x and z; y is ignored.
	/// </summary>
	Vector3 cellSize = new Vector3(100, 0, 100);
	Transform player;
	
	/// <summary>
	/// With floors present, map size is the highest floor cell on each axis plus 2. Every cell
	/// starts as a wall (1), then floors become 0 and cubes 2, and all objects are snapped onto
	/// cells. Without floors, the given size is used and the out arrays hold a single null entry.
	/// </summary>
	public GameLogic(Vector2 level_size, Transform _movableCube, Transform _unmovableCube, Transform _floor, out Transform[] placements_tr, out Transform[] cubes_tr)
	{
		GameObject[] floors = GameObject.FindGameObjectsWithTag("floor");

		if (floors.Length > 0)
		{
			GameObject[] cubes = GameObject.FindGameObjectsWithTag("cube");
			cubes_tr = new Transform[cubes.Length];
			int j = 0;

			GameObject[] placements = GameObject.FindGameObjectsWithTag("placement");

			Vector2 n = new Vector3(0, 0, 0);
			foreach (GameObject gb in floors)
			{
				int x, z;
				MakeCellPos(gb.transform.position, out x, out z);

				if (x > n.x) n.x = x;
				if (z > n.y) n.y = z;
			}

			// Example: floors reaching cell (7,9) give a 9 by 11 map.
			n += new Vector2(2, 2);
			level_size = n;

			NodeManager.CreateNodeMap(level_size);
			for (int i = 0; i < NodeManager.map_size.x; i++)
			{
				for (int k = 0; k < NodeManager.map_size.y; k++)
				{
					NodeManager.SetNodePassAbility(i, k, 1);
				}
			}

			foreach (GameObject gb in floors)
			{
				int temp_col, temp_row;
				MakeCellPos(gb.transform.position, out temp_col, out temp_row);
				NodeManager.SetNodePassAbility(temp_col, temp_row, 0);
				gb.transform.position = AlignPosWithCell(gb.transform.position);
			}

			foreach (GameObject gb in cubes)
			{
				int temp_col, temp_row;
				MakeCellPos(gb.transform.position, out temp_col, out temp_row);
				NodeManager.SetNodePassAbility(temp_col, temp_row, 2);
				gb.transform.position = AlignPosWithCell(gb.transform.position);
				cubes_tr[j] = gb.transform;
				j++;
			}

			foreach (GameObject gb in placements)
			{
				gb.transform.position = AlignPosWithCell(gb.transform.position);
				// Lifts placements slightly above the snapped floor height.
				gb.transform.position += new Vector3(0, 0.05f, 0);
			}

			placements_tr = new Transform[placements.Length];
			for (int q = 0; q < placements_tr.Length; q++)
				placements_tr[q] = placements[q].transform;
		}
		else
		{
			NodeManager.CreateNodeMap(level_size);
			Debug.Log("Created map");

			placements_tr = new Transform[1];
			cubes_tr = new Transform[1];
		}
	}

	public Vector3 GetCellSize() { return cellSize;  }

	/// <summary>
	/// Rounds to the nearest cell by adding half a cell before the int cast: x = 149 gives 1 and x
	/// = 150 gives 2. The cast truncates toward zero, so cell 0 reaches down to -150.
	/// </summary>
	public void MakeCellPos(Vector3 pos, out int x, out int z)
	{
		x = (int)((pos.x + cellSize.x / 2.0f) / cellSize.x);
		z = (int)((pos.z + cellSize.z / 2.0f) / cellSize.z);
	}

	/// <summary>
	/// Snaps to the cell origin and drops y to 0.
	/// </summary>
	public Vector3 AlignPosWithCell(Vector3 pos)
	{
		int x, z;
		MakeCellPos(pos, out x, out z);
		x *= (int)cellSize.x;
		z *= (int)cellSize.z;

		return new Vector3(x, 0, z);
	}

	public Vector3 CellToPosition(int cell_x, int cell_z)
	{
		return new Vector3(cell_x * cellSize.x, 0, cell_z * cellSize.z);
	}

	public void PositionToCell(Vector3 pos, out int cell_x, out int cell_z)
	{
		MakeCellPos(pos, out cell_x, out cell_z);
	}

	/// <summary>
	/// Outputs are the cell index times cell size, so they are snapped world coordinates rather
	/// than indices.
	/// </summary>
	public void GetCellPos(Transform tr, out int x, out int z)
	{
		MakeCellPos(tr.position, out x, out z);
		x *= (int)cellSize.x;
		z *= (int)cellSize.z;
	}

	public Node MakeNode(Vector3 pos)
	{
		int x, z;
		MakeCellPos(pos, out x, out z);

		return NodeManager.GetNode(x, z);
	}

	public Vector3 GetNodePosition(Node node)
	{
		return new Vector3(node.column * cellSize.x, 0, node.row * cellSize.z);
	}

	/// <summary>
	/// The transform comes from Player.Start through SetPlayer.
	/// </summary>
	public Player GetPlayer() { return (Player)player.GetComponent("Player"); }
	public void SetPlayer(Transform _player) { player = _player; }
}
