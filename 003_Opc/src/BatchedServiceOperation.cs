/*
 * Splits a list of commands into one or more service requests and yields each response lazily. A
 * subclass supplies the batch-size limits, the node holding the server's limit, and how a request
 * is built from commands. GetResponses asks GetBatchSize for a size; GetBatchSize may read that
 * node through an OpcClient and report the result back through ApplyBatchSize. The command array
 * copied at construction is then cut into consecutive batches. Nothing is sent until the sequence
 * is enumerated, and each enumeration runs the whole process again.
 */
#nullable enable
using System.Collections.Generic;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal abstract class BatchedServiceOperation<TCommand, TService, TRequest, TResponse> : global::System.IDisposable where TCommand : class where TService : global::Opc.DaldaNix.Services.IOpcService<TResponse, TRequest>
    where TRequest : global::Opc.DaldaNix.Services.IOpcServiceRequest
    where TResponse : global::Opc.DaldaNix.Services.IOpcServiceResponse
{
    private readonly TCommand[] commands;

    private readonly TService service;

    public abstract uint? MaxBatchSize();

    public abstract OpcNodeId MaxBatchSizeNodeId();

    public abstract uint? DefaultBatchSize();

    protected abstract void ApplyBatchSize(uint? batchSize);

    protected abstract TRequest CreateRequest(IEnumerable<TCommand> commands);

    protected BatchedServiceOperation(TService service, IEnumerable<TCommand> commands)
    {
        Guard.ThrowIfNullDeep(service, "service", false);
        Guard.ThrowIfNullDeep(commands, "commands", false);
        this.service = service;
        this.commands = System.Linq.Enumerable.ToArray(commands);
    }

    public void Dispose()
    {
        global::System.GC.SuppressFinalize(this);
        ReleaseResources(true);
    }

    public IEnumerable<TResponse> GetResponses()
    {
        long batchCount = 1L;
        uint batchSize = GetBatchSize();
        if (batchSize != 0)
        {
            // Ceiling division. For example, 2500 commands with a size of 1000 give (2500 + 999) /
            // 1000 = 3 batches of 1000, 1000 and 500. With no commands and a nonzero size the
            // count is 0, so the loop below yields nothing.
            batchCount = (commands.Length + batchSize - 1L) / batchSize;
        }
        // A size of 0 means no limit, so every command, even an empty array, goes into a single
        // request.
        if (batchSize == 0 || batchCount == 1L)
        {
            TRequest request = CreateRequest(commands);
            yield return service.Invoke(request);
            yield break;
        }
        for (long batchIndex = 0L; batchIndex < batchCount; batchIndex++)
        {
            // The last batch takes only what is left: Min(2500 - 2 * 1000, 1000) = 500.
            TCommand[] batch = new TCommand[global::System.Math.Min(commands.Length - batchIndex * batchSize, batchSize)];
            global::System.Array.Copy(commands, batchIndex * batchSize, batch, 0L, batch.Length);
            TRequest request = CreateRequest(batch);
            yield return service.Invoke(request);
        }
    }

    protected virtual void ReleaseResources(bool disposing)
    {
    }

    private uint GetBatchSize()
    {
        uint batchSize = DefaultBatchSize().GetValueOrDefault();
        // The server is queried only when no default is given, there are at least two commands and
        // the service is an OpcClient. Otherwise the size stays 0 and one request is sent.
        if (batchSize == 0 && commands.Length > 1)
        {
            if (service is OpcClient opcClient)
            {
                batchSize = opcClient.ReadNode(MaxBatchSizeNodeId()).As<uint>(0u);
                if (batchSize == 0)
                {
                    // A missing or zero value on the server falls back to 1000 before the subclass
                    // cap is applied, so ApplyBatchSize always receives a nonzero size.
                    batchSize = 1000u;
                }
                if (MaxBatchSize().HasValue)
                {
                    batchSize = global::System.Math.Min(batchSize, MaxBatchSize().Value);
                }
                ApplyBatchSize(batchSize);
            }
        }
        return batchSize;
    }
}
#nullable disable
