/*
 * Async check and purchase of one item, each returning a bool.
 */
using System.Threading.Tasks;

namespace Velbezo.Core.Service
{
    public interface IBillingService
    {
        Task<bool> CheckIsPurchased();
        Task<bool> PurchaseItem();
    }
}
