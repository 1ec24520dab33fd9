/*
 * Flags that pick checks around a method call. Each "Once" member is its check combined with
 * VerifyCached.
 */
using System;

namespace Opc.DaldaNix.Client
{
    [Flags]
    public enum OpcCallMethodOptions
    {
        None = 0x0,
        VerifyCached = 0x1,
        VerifyExistence = 0x2,
        VerifyExistenceOnce = VerifyCached | VerifyExistence,
        VerifyInputArguments = 0x4,
        VerifyInputArgumentsOnce = VerifyCached | VerifyInputArguments,
        VerifyOutputArguments = 0x8,
        VerifyOutputArgumentsOnce = VerifyCached | VerifyOutputArguments,
        /// <summary>
        /// VerifyArguments is 0xC, so it sets both argument checks.
        /// </summary>
        VerifyArguments = VerifyInputArguments | VerifyOutputArguments,
        VerifyArgumentsOnce = VerifyCached | VerifyArguments,
        VerifyResult = 0x10,
        VerifyResultOnce = VerifyCached | VerifyResult,
        /// <summary>
        /// VerifyAll is 0x1E, every check bit except VerifyCached, which makes VerifyAllOnce 0x1F.
        /// </summary>
        VerifyAll = VerifyExistence | VerifyArguments | VerifyResult,
        VerifyAllOnce = VerifyCached | VerifyAll,
    }
}
