/*
 * Plain ordered list of node access tokens.
 */
namespace Opc.DaldaNix.Server
{
    public class OpcNodeAccessTokenCollection : System.Collections.ObjectModel.Collection<OpcNodeAccessToken>
    {
        public OpcNodeAccessTokenCollection()
        {
        }
    }
}
