/*
 * Platform helpers: version name, connectivity, store page, mail, cache clearing with a success
 * flag, and native size conversion.
 */
namespace Velbezo.Core.Service
{
    public interface IHelperService
    {
        string VersionName { get; }
        bool IsConnected { get; }

        void ShowMarket();
        void SendMail(string email, string subject);
        bool ClearCache();

        float GetNativeSize(float size);
    }
}
