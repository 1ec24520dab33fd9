using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides data for the <see cref="OpcClient.DialogRequested"/> event.
    /// </summary>
    public class OpcDialogRequestedEventArgs : EventArgs
    {
        private OpcDialogCondition m_dialog = null;
        /// <summary>
        /// -1 marks that no response has been selected yet.
        /// </summary>
        private int m_selectedResponse = -1;

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDialogRequestedEventArgs"/> class.</para>
        /// </summary>
        /// <param name="dialog">Specifies the instance of a <see cref="OpcDialogCondition"/> object whose property value is to be read.</param>
        public OpcDialogRequestedEventArgs(OpcDialogCondition dialog)
        {
            // A dialog is required; the args are meaningless without one.
            ArgumentGuard.ThrowIfNull(dialog, StringResources.ArgumentName.dialog);

            m_dialog = dialog;
            // Reset to -1 so a handler that leaves it unset is seen as having made no selection.
            m_selectedResponse = -1;
        }

        /// <summary>
        /// Gets the dialog condition of the requested dialog.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcDialogCondition"/> with the requested dialog condition.
        /// </returns>
        public OpcDialogCondition Dialog
        {
            get { return m_dialog; }
        }

        /// <summary>
        /// Gets the selected condition response of the requested dialog.
        /// </summary>
        /// <remarks>
        /// <see cref="SelectedResponse"/> can be filled in by the subscriber to interactively respond to
        /// the dialogs requested by the server. This is the preferred way of automatic responding dialogs.
        /// </remarks>
        /// <returns>
        /// A <see cref="int"/> with the response of the requested dialog condition.
        /// </returns>
        public int SelectedResponse
        {
            get
            {
                return m_selectedResponse;
            }
            set
            {
                // Any int is accepted; it is not checked against the dialog's response options.
                m_selectedResponse = value;
            }
        }
    }
}
