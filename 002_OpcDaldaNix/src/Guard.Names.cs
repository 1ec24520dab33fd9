// The argument checks stand under several names in the callers; each name points at Guard.
global using ArgumentGuard = Guard;
global using ArgumentValidator = Guard;
global using ArgumentCheck = Guard;
global using ArgumentChecker = Guard;
global using OpcArgumentGuard = Guard;
global using OpcEntityGuard = Guard;
