/*
 * Wraps an unsigned file handle number from a server so that releasing the wrapper closes the file
 * through the client's file methods. The constructor stores the context, packs the value into the
 * handle and registers the wrapper with the client, and release closes it only while the client is
 * connected.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>Represents a wrapper class for file handle resources.</summary>
    public class SafeOpcFileHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private readonly OpcFileNodeContext context;

        [CLSCompliant(false)]
        public SafeOpcFileHandle(OpcFileNodeContext context, uint value)
            : base(ownsHandle: true)
        {
            context.CheckArgumentNull(nameof(context));

            this.context = context;
            SetHandle(new IntPtr(value));

            context.Client.RegisterFileHandle(this);
        }

        /// <summary>Gets the context with which the handle is bound.</summary>
        public OpcFileNodeContext Context
        {
            get { return context; }
        }

        internal UInt32 GetHandleValue()
        {
            // Reads back the value packed by the constructor as a 64-bit integer and narrows it to
            // UInt32 for passing back to the server.
            return (UInt32)handle.ToInt64();
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "<Pending>")]
        protected override bool ReleaseHandle()
        {
            // When the client is not connected, or the close throws, false is returned and the
            // handle is not marked invalid.
            if (Context.Client.State == OpcClientState.Connected)
            {
                try
                {
                    OpcFileMethods.SecureClose(this);
                    SetHandleAsInvalid();
                    return true;
                }
                catch (Exception)
                { }
            }

            return false;
        }
    }
}
