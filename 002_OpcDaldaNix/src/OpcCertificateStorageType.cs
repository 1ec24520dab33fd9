/*
 * None comes first, so it is the enum's default value.
 */
namespace Opc.DaldaNix
{
	public enum OpcCertificateStorageType
	{
		None,
		Directory,
		System
	}
}
