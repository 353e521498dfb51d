// Named by `using Purchasing;` only (PlayerService, PlayerStoreService); no type lives here.
namespace Purchasing
{
}
