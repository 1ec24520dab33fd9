// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// the operation a system context belongs to.
using System.Collections.Generic;

namespace Opc.Ua
{
    public partial class SystemContext : IOperationContext
    {
        public SystemContext(IOperationContext context)
        {
            OperationContext = context;
        }

        /// <summary>The operation the context belongs to; setting it takes its session, user and locales.</summary>
        public IOperationContext OperationContext
        {
            get => m_operationContext;
            set
            {
                m_operationContext = value;

                if (value != null)
                {
                    SessionId = value.SessionId;
                    UserIdentity = value.UserIdentity;
                    PreferredLocales = value.PreferredLocales;
                    AuditEntryId = value.AuditEntryId;
                }
            }
        }

        /// <summary>The diagnostics the operation asked for.</summary>
        public DiagnosticsMasks DiagnosticsMask => m_operationContext?.DiagnosticsMask ?? DiagnosticsMasks.None;

        /// <summary>The strings of the operation's diagnostics.</summary>
        public StringTable StringTable => m_operationContext?.StringTable;

        /// <summary>The deadline of the operation.</summary>
        public System.DateTime OperationDeadline => m_operationContext?.OperationDeadline ?? System.DateTime.MaxValue;

        /// <summary>The status of the operation.</summary>
        public StatusCode OperationStatus => m_operationContext?.OperationStatus ?? (StatusCode)StatusCodes.Good;

        /// <summary>A shallow copy.</summary>
        public SystemContext Copy(IOperationContext context)
        {
            var copy = (SystemContext)MemberwiseClone();
            if (context != null) copy.OperationContext = context;
            return copy;
        }

        private IOperationContext m_operationContext;
    }
}
