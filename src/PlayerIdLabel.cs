/*
 * Shows the current player's id in a Text and refreshes it each time PlayerService raises
 * OnPlayerDataChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerIdLabel : MonoBehaviour
{
	private Text label;

    private void Awake ()
	{
		label = GetComponent<Text>();

        PlayerService.Instance.OnPlayerDataChanged += UpdateLabel;
		// Called once directly so the label is filled before the first data-change event arrives.
		UpdateLabel();
	}

    private void OnDestroy()
    {
        // Unsubscribing stops the service from calling UpdateLabel on this destroyed component.
        PlayerService.Instance.OnPlayerDataChanged -= UpdateLabel;
    }

    private void UpdateLabel ()
	{
        if (label == null)
        {
            ConsoleLog.LogError("PlayerIdLabel.UpdateLabel, missing label");
            return;
        }
		string playerId = string.Empty;

        // If Player, player or player_id is missing, the label shows an empty string.
        if (PlayerService.Instance.Player != null && PlayerService.Instance.Player.player != null && 
            !string.IsNullOrEmpty(PlayerService.Instance.Player.player.player_id))
		{
            playerId = PlayerService.Instance.Player.player.player_id;
		}
		label.text = playerId;
	}
}
