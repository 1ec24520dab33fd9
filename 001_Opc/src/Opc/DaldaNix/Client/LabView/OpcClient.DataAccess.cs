/*
 * Holds the shared JavaScriptSerializer that ToStringAsJson uses to quote and escape string
 * values.
 */
using System.Web.Script.Serialization;
using Opc.DaldaNix;

namespace Opc.DaldaNix.Client.LabView
{
    public partial class OpcClient
    {
        #region Private Fields

        private static readonly JavaScriptSerializer s_jsonSerializer = new JavaScriptSerializer();

        #endregion
    }
}
