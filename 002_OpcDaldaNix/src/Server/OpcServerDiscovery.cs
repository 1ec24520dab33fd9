/*
 * Exposes the owning server's maximum registration interval as a property that reads and writes
 * the server configuration directly, checking new values against 0 to int.MaxValue.
 */
namespace Opc.DaldaNix.Server
{
	public class OpcServerDiscovery
	{
		private readonly OpcServer owner;

		internal OpcServerDiscovery(OpcServer owner)
		{
			Guard.NotNull(owner, "OpcServer.Discovery", false);
			this.owner = owner;
		}

		public int RegistrationInterval
		{
			// Nothing is cached here, so changes made elsewhere in the configuration show up on
			// the next read.
			get { return owner.ServerConfiguration.MaxRegistrationInterval; }
			set
			{
				Guard.InRange(value, "OpcServerMdns.RegistrationInterval", 0, int.MaxValue);
				owner.ServerConfiguration.MaxRegistrationInterval = value;
			}
		}
	}
}
