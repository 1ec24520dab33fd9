/*
 * Event handler signature taking the sender and request-judgement event arguments.
 */
namespace Opc.DaldaNix.Services
{
    public delegate void OpcRequestJudgementEventHandler(
        object sender,
        OpcRequestJudgementEventArgs e);
}
