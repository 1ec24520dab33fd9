/*
 * Declares a delegate and an interface, with the same signature, that build an event from an event
 * type id and a data store.
 */
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix
{
    public delegate OpcEvent OpcEventCreator(OpcNodeId eventTypeId, IOpcReadOnlyNodeDataStore dataStore);

    public interface IOpcEventFactory
    {
        OpcEvent Create(OpcNodeId eventTypeId, IOpcReadOnlyNodeDataStore dataStore);
    }
}
