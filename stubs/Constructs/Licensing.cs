// Stand-in for the BelveNex licence key construct: the licence as the BPA hands it over in XML.
using System.Xml.Linq;

namespace BelveNex.Constructs.v11.Licensing
{
    public class LicenseKeyInfo
    {
        private XElement m_Key;

        public void DeserializeFromXmlToThis(string xml)
        {
            m_Key = XElement.Parse(xml);
        }
    }
}
