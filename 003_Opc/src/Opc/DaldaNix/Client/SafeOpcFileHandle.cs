using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Defines a wrapper for handles to OPC files represented by their numeric server-defined
    /// handle IDs.
    /// </summary>
    public class SafeOpcFileHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private readonly OpcFileNodeContext context;

        /// <summary>
        /// Initializes a new instance of the <see cref="SafeOpcFileHandle"/> class that
        /// represents a file opened in the specified file node's context.
        /// </summary>
        /// <param name="context">The node context of the file node the specified value
        /// represents a handle to.</param>
        /// <param name="value">The numeric handle ID that is used to represent a file
        /// opened in the specified context (node).</param>
        [CLSCompliant(false)]
        public SafeOpcFileHandle(OpcFileNodeContext context, uint value)
            : base(true)
        {
            // The context is checked before any handle is set or registered, so a rejected call
            // leaves nothing to close.
            ArgumentGuard.ThrowIfNullDeep(context, "context", false);

            this.context = context;
            // The uint is widened into IntPtr; 0 counts as invalid for this handle base.
            this.SetHandle(new IntPtr(value));
            // Registering with the client lets the file be closed on disconnect, even if the
            // handle is never disposed.
            context.Client.AddFileToCloseOnDisconnect(this);
        }

        /// <summary>
        /// Gets the node context of the file node this handle identifies a file for.
        /// </summary>
        public OpcFileNodeContext Context => this.context;

        internal uint GetHandleValue()
        {
            // Casting through Int64 gives back the original uint value that was stored.
            return (uint)this.handle.ToInt64();
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            // The server close is tried only while connected; otherwise false is returned and the
            // handle stays open.
            if (this.Context.Client.State == OpcClientState.Connected)
            {
                try
                {
                    // Exceptions are swallowed because ReleaseHandle must not throw; a failed
                    // close returns false.
                    OpcFileMethods.SecureClose(this);
                    this.SetHandleAsInvalid();
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }
    }
}
