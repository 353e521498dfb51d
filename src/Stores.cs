// Named by `using Stores;` only (SubscriptionPanelScript); no type lives here.
namespace Stores
{
}
