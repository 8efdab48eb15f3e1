using UnityEngine;

/// <summary>
/// Entering this scene marks the game as complete in InsertHighScore.
/// </summary>
public class RoomEndGameCompleteSetter : MonoBehaviour
{
    void Start()
    {
        // поставить premium_complete и все дя бонус паки
        InsertHighScore.SetGameComplete();
    }
}
