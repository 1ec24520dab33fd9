/*
 * Bit flags that choose which checks a method call gets. Each "Once" member adds the VerifyCached
 * bit (1) to a check, so VerifyAll is 2|4|8|16 = 30 and VerifyAllOnce is 31.
 */
using System;

namespace Opc.DaldaNix.Client
{
    [Flags]
    public enum OpcCallMethodOptions
    {
        None = 0,

        VerifyCached = 1,

        VerifyExistence = 2,

        VerifyExistenceOnce = VerifyCached | VerifyExistence,

        VerifyInputArguments = 4,

        VerifyInputArgumentsOnce = VerifyCached | VerifyInputArguments,

        VerifyOutputArguments = 8,

        VerifyOutputArgumentsOnce = VerifyCached | VerifyOutputArguments,

        /// <summary>
        /// Both argument checks together: 4 | 8 = 12.
        /// </summary>
        VerifyArguments = VerifyInputArguments | VerifyOutputArguments,

        VerifyArgumentsOnce = VerifyCached | VerifyArguments,

        VerifyResult = 16,

        VerifyResultOnce = VerifyCached | VerifyResult,

        VerifyAll = VerifyExistence | VerifyArguments | VerifyResult,

        VerifyAllOnce = VerifyCached | VerifyAll
    }
}
