/*
 * Labels a cost as None, Cheapest or Fastest, with None as the default value 0.
 */
namespace Shared.Models.Calculator
{
    public enum CostStatus
    {
        None,
        Cheapest,
        Fastest
    }
}
