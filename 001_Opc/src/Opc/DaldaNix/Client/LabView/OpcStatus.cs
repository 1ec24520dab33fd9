/*
 * Read-only wrapper over the library status that exposes its code as a plain number, along with
 * its description and the good, bad and uncertain flags.
 */
namespace Opc.DaldaNix.Client.LabView
{
    public class OpcStatus
    {
        private readonly Opc.DaldaNix.OpcStatus _inner;

        public OpcStatus() => _inner = new Opc.DaldaNix.OpcStatus();

        internal OpcStatus(Opc.DaldaNix.OpcStatus inner)
        {
            Guard.ValidateNotNull(inner, nameof(inner), false);
            _inner = inner;
        }

        /// <summary>
        /// The enum code is cast to its numeric value so that callers can compare raw status codes.
        /// </summary>
        public uint Code => (uint) _inner.Code;

        public string Description => _inner.Description;

        public bool IsBad => _inner.IsBad;

        public bool IsGood => _inner.IsGood;

        public bool IsUncertain => _inner.IsUncertain;
    }
}
