// Stand-in for the BelveNex licence server client. No licence server is reachable here: it
// always refuses, and gives no key.
using BelveNex.Constructs.v11.Licensing;

namespace BelveNex.Licensing
{
    public interface ILicensingManager
    {
        bool GetLicenseKeyInfo(out LicenseKeyInfo data);
    }

    public class LicensingManagerCOMWrapper : ILicensingManager
    {
        public bool GetLicenseKeyInfo(out LicenseKeyInfo data)
        {
            data = null;
            return false;
        }
    }
}
