/*
 * Reports whether a member is optional, plus a nullable modelling rule.
 */
using System;

namespace Opc.DaldaNix
{
    public interface IOpcNodeModellingOrder
    {
        #region Properties
        Boolean IsOptional { get; }

        OpcModellingRule? Rule { get; }
        #endregion
    }
}
