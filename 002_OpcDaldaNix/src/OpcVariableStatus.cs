/*
 * Status for a variable node that copies its status code into the owning node's state whenever it
 * changes.
 */
using System;

namespace Opc.DaldaNix
{
    internal class OpcVariableStatus : OpcStatus
    {
        private readonly OpcVariableNode owner;

        public OpcVariableNode Owner => this.owner;

        protected override void OnChanged( EventArgs e )
        {
            // Copies the code into the owner's state before base.OnChanged runs, so anything that
            // method triggers already sees the updated state.
            this.owner.GetContent().StatusCode = this.GetContent().Code;
            base.OnChanged( e );
        }
    }
}
