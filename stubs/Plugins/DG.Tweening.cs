// Stands in for the DOTween library (DG.Tweening): src only names the namespace in `using`.
namespace DG.Tweening
{
}
