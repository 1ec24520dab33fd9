using Android.Runtime;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a dialog condition on the server.
    /// </summary>
    public class OpcDialogCondition : OpcCondition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogCondition"/>
        /// class, with the store containing the data for the node.
        /// </summary>
        /// <param name="dataStore">The <see cref="IOpcReadOnlyNodeDataStore"/>
        /// that contains the data for the node represented by this instance.</param>
        [Preserve]
        public OpcDialogCondition(IOpcReadOnlyNodeDataStore dataStore) :
            base(dataStore)
        {
        }

        /// <summary>
        /// Gets the response number that the client has requested on closure of
        /// the dialog.
        /// </summary>
        /// <remarks>
        /// Specifically, this response is the response number sent by the client
        /// when the dialog is closed by the client without generating an event,
        /// which can happen when the user closes a client window that displays a
        /// modeless dialog.
        /// <para>The <see cref="LastResponse" /> remains unchanged when the
        /// dialog is closed using Cancel, but the response number is changed
        /// to the new value when Cancel occurs. An example is when ConditionState
        /// dialog response is set to Cancel and the client later closes the
        /// dialog, then 0xFFFFFFFF is stored in the ConditionState CancelResponse
        /// but the LastResponse field remains unchanged.</para></remarks>
        public int CancelResponse
        {
            // Reads the child value named "CancelResponse" from the node's data store.
            get { return this.DataStore.Get<int>("CancelResponse"); }
        }

        /// <summary>
        /// Gets the response number representing the default response.
        /// </summary>
        public int DefaultResponse
        {
            get { return this.DataStore.Get<int>("DefaultResponse"); }
        }

        /// <summary>
        /// Gets a value indicating whether the condition is in the active state.
        /// </summary>
        public bool IsActive
        {
            // Reads the Value attribute of the Id child of DialogState as a bool.
            get { return this.DataStore.Get<bool>(OpcAttribute.Value, "DialogState", "Id"); }
        }

        /// <summary>
        /// Gets the response number that the client has requested when the
        /// dialog was closed.
        /// </summary>
        /// <remarks>
        /// Typically, this value is updated either as part of the ConditionStateMachine
        /// processing or as part of explicit user code. Either mechanism is called
        /// when the user presses OK or closes the dialog.
        /// <para>The only client of the condition is the operator interface that
        /// initiated the dialog on a modeless screen display. The client closes the
        /// dialog when the user clicks OK, closes the screen view, or closes the
        /// window.</para>
        /// <para>Typically, all responses to the Dialog Condition are received by
        /// the server. In the case of an error where the server did not receive a
        /// response, then the value of the response field is its current value
        /// (i.e., no change). The server can use other techniques to determine the
        /// response and determine how long to wait for the response. Examples of
        /// such client-end errors are frozen or closed windows (i.e., where the
        /// client is no longer connected).</para></remarks>
        public int LastResponse
        {
            get { return this.DataStore.Get<int>("LastResponse"); }
        }

        /// <summary>
        /// Gets the response number representing the explicit OK response.
        /// </summary>
        public int OkResponse
        {
            get { return this.DataStore.Get<int>("OkResponse"); }
        }

        /// <summary>
        /// Gets text used to annotate the meaning of this condition.
        /// </summary>
        public OpcText Prompt
        {
            get { return this.DataStore.Get<OpcText>("Prompt"); }
        }

        /// <summary>
        /// Gets the response options available for the condition.
        /// </summary>
        public OpcText[] ResponseOptions
        {
            // The property name differs from the stored child name "ResponseOptionSet".
            get { return this.DataStore.Get<OpcText[]>("ResponseOptionSet"); }
        }
    }
}
