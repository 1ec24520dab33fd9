// The argument checks stand under several names in the callers; each name points at Guard.
global using ArgumentGuard = Guard;
global using ArgumentValidator = Guard;
global using ArgumentCheck = Guard;
global using ArgumentChecker = Guard;
global using OpcArgumentGuard = Guard;
global using OpcEntityGuard = Guard;
global using Assert = Guard;
global using Contract = Guard;
global using Ensure = Guard;
global using Verify = Guard;
global using Require = Guard;
global using OpcValidate = Guard;
global using OpcValidation = Guard;
global using OpcFaultHelper = Guard;
