/*
 * Turns a badge on whenever the player's puzzles_update_time is later than
 * PlayerService.LastMyPuzzlesOpenTime. The check runs after every player-data change.
 */
using UnityEngine;

public class MyPuzzleNotification : MonoBehaviour
{
    public GameObject badgeIcon;

    void Awake()
    {
        PlayerService.Instance.OnPlayerDataChanged += UpdateVisual;
    }

    void UpdateVisual()
    {
        bool hasBadge = PlayerService.LastMyPuzzlesOpenTime < PlayerService.Instance.Player.player.puzzles_update_time;

        // SetActive is called only when the state actually changes.
        if (badgeIcon.activeSelf != hasBadge) {
            badgeIcon.SetActive(hasBadge);
        }
    }

    void OnDestroy()
    {
        PlayerService.Instance.OnPlayerDataChanged -= UpdateVisual;
    }
}
