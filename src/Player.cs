/*
 * Game places the player behind a cube and calls Push to queue it. The next UpdateMove starts that
 * cube moving one cell along the dominant axis and marks the target node as cube (2). When the
 * cube stops, the player steps into the cube's former cell, which is cleared to 0. Start shrinks
 * the model to zero scale and registers it with GameLogic.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	private enum PlayerState
	{
		PS_MOVING,
		PS_PUSHING,
		PS_STANDING,
		PS_TOTAL
	};

	Vector3 targetPos; // position to which player wnats to move
	Transform targetCube; // cube on which player wants to move

	Transform lockedCube; // cube being pushed
	PlayerState state = PlayerState.PS_STANDING;

	float speed = 2.5f;

	void Start()
	{
		transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		Game.GetGameLogic().SetPlayer((Transform)GetComponent("Transform"));
		targetPos = transform.position;
	}
	
	void Update()
	{
		UpdateMove();
	}

	Vector3 MajorDirVectorNormalize(Vector3 dir)
	{
		dir.y = 0;

		int deltaX = 0;
		int deltaZ = 0;

		dir.Normalize();

		Vector3 cellSize = Game.GetGameLogic().GetCellSize();

		if (Mathf.Abs(dir.x) > Mathf.Abs(dir.z))
		{
			deltaX = dir.x > 0 ? (int)cellSize.x : -(int)cellSize.x;
		}
		else
		{
			deltaZ = dir.z > 0 ? (int)cellSize.z : -(int)cellSize.z;
		}

		return new Vector3(deltaX, 0, deltaZ);
	}

	public void Move(Node targetNode)
	{
		Vector3 cellSize = Game.GetGameLogic().GetCellSize();
		transform.position = new Vector3(targetNode.column * cellSize.x, 0, targetNode.row * cellSize.z);
	}

	public void Push(Transform _targetCube)
	{
		if (state != PlayerState.PS_STANDING)
			return;
		
		targetCube = _targetCube;
	}

	public bool isPushing()
	{
		return (state == PlayerState.PS_PUSHING);
	}

	void UpdateMove()
	{
		if (state == PlayerState.PS_PUSHING)
		{
			MovableCube mc = (MovableCube)lockedCube.GetComponent("MovableCube");
			if (mc.IsMoving())
				return;

			transform.position = targetPos;

			Node node = Game.GetGameLogic().MakeNode(transform.position);
			node.PassAbility = 0;
			Debug.Log("Clearing " + node.column + ":" + node.row);
		}

		// Reached only when no push is under way or the cube has stopped, so a running push is
		// never cut off.
		state = PlayerState.PS_STANDING;

		if (state == PlayerState.PS_STANDING && targetCube != null) // start the action
		{
			state = PlayerState.PS_PUSHING;
			
			lockedCube = targetCube;
			// Example: player at (200,0,300) and cube at (300,0,300) give (100,0,0), so the cube
			// moves to (400,0,300).
			Vector3 pushMove = lockedCube.position - transform.position;
			pushMove = MajorDirVectorNormalize(pushMove);

			MovableCube mc = (MovableCube)lockedCube.GetComponent("MovableCube");
			mc.Move(lockedCube.position + pushMove, speed);
			targetCube = null;

			Node node = Game.GetGameLogic().MakeNode(lockedCube.position + pushMove);
			// The cube's starting position, where the player steps once the push ends.
			targetPos = lockedCube.transform.position;
			node.PassAbility = 2;
		}
	}
}
