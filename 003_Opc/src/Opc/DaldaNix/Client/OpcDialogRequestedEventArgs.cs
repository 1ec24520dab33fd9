/*
 * Event data for a dialog request, carrying the dialog condition, which must not be null, and a
 * response index that handlers can set.
 */
namespace Opc.DaldaNix.Client;

public class OpcDialogRequestedEventArgs : EventArgs {

    private int selectedResponse;
    private readonly OpcDialogCondition dialog;

    public OpcDialogRequestedEventArgs(OpcDialogCondition dialog) {
        ArgumentGuard.ThrowIfNullDeep(dialog, nameof(dialog), false);

        this.dialog = dialog;
        // -1 stays the response when no handler sets another value.
        selectedResponse = -1;
    }

    public OpcDialogCondition Dialog => dialog;

    public int SelectedResponse {
        get => selectedResponse;
        set => selectedResponse = value;
    }

}
