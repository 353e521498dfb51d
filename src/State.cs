/// <summary>
/// The subscription panel's tabs.
/// </summary>
public enum State
{
    SeasonPasses,
    Subscription
}
