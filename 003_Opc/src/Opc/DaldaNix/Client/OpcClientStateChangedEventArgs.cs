/*
 * Immutable event data holding the client state before and after one transition; both values are
 * fixed at construction and only readable afterwards.
 */
namespace Opc.DaldaNix.Client;

public class OpcClientStateChangedEventArgs : EventArgs {

    private readonly OpcClientState _newState;
    private readonly OpcClientState _oldState;

    public OpcClientStateChangedEventArgs(OpcClientState oldState, OpcClientState newState) {
        _oldState = oldState;
        _newState = newState;
    }

    public OpcClientState NewState => _newState;

    public OpcClientState OldState => _oldState;

}
