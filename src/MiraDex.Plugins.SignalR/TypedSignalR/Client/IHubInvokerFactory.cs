/*
 * Creates an object of type T bound to a connection and cancellation token.
 */
using System.Threading;
using Microsoft.AspNetCore.SignalR.Client;

namespace TypedSignalR.Client
{
    internal interface IHubInvokerFactory<out T> : IHubInvokerFactory
    {
        T CreateHubInvoker(HubConnection connection, CancellationToken cancellationToken);
    }
}
