// The licensing engine stands under several names in the callers; each name points at one class.
global using LicenseValidator = ApplicationConfig;
global using LicensedProduct = ApplicationConfig;
global using LicenseEdition = ApplicationConfig;
global using LicenseMessage = LicenseFeature;
global using LicenseFailure = LicenseState;
global using LicenseDefaults = DefaultLicense;
global using LicenseChecks = LicenseChecker;
global using LicenseProductInfo = ProductInfo;
global using Entry = LicenseDefinition;
global using LicenseItem = LicenseDefinition;
global using LicenseEntry = LicenseDefinition;
global using LicenseContextType = LicenseCounter;
global using LicenseBuilder = LicenseContext;
