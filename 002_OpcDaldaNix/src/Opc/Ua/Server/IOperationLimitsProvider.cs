/*
 * Reports an unsigned numeric operation limit for a given node id.
 */
using System;

namespace Opc.Ua.Server
{
	internal interface IOperationLimitsProvider
	{
		UInt32 GetOperationLimit(
			NodeId operationLimitNodeId);
	}
}
