/*
 * Shows the player's season-pass balance. It refreshes on enable after initialization, when
 * initialization completes, and on each player-data change. The passes button opens the
 * subscription panel on its season-passes state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeasonPassesBalanceUI : MonoBehaviour 
{
    [SerializeField]
    private Text seasonPassesAmountText;

    void Start()
    {
        PlayerService.Instance.OnPlayerDataChanged += OnPlayerDataChanged;
        PlayerService.Instance.OnPlayerInitialized += PlayerService_Instance_OnPlayerInitialized;
    }

    void OnEnable()
    {
        // The balance is read only after PlayerService reports it is initialized. An earlier
        // enable leaves the text for the initialized event to fill in.
        if (PlayerService.Instance.IsInitialized) {
            SetBalanceAmount();
        }
    }

    void PlayerService_Instance_OnPlayerInitialized()
    {
        SetBalanceAmount();
    }

    void OnPlayerDataChanged()
    {
        SetBalanceAmount();
    }

    void SetBalanceAmount()
    {
        seasonPassesAmountText.text = PlayerService.Instance.Player.player.balance.season_pass.ToString();
    }

    public void OnPassesButtonClicked()
    {
        UIManagerScript.Instance.subscriptionPanel.SetCurrentState(State.SeasonPasses);
        UIManagerScript.Instance.IsEnableSubscriptionPanel = true;
    }

    void OnDestroy()
    {
        PlayerService.Instance.OnPlayerDataChanged -= OnPlayerDataChanged;
        PlayerService.Instance.OnPlayerInitialized -= PlayerService_Instance_OnPlayerInitialized;
    }
}
