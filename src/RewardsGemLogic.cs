/*
 * Holds a gem's id within its pole and the one-based pole type that RewardsLogic reads.
 */
using UnityEngine;

public class RewardsGemLogic : MonoBehaviour
{
    public int id;
    public int type;
}
