/*
 * Callbacks for a connection that closes, is reconnecting, or has reconnected.
 */
using System;
using System.Threading.Tasks;

namespace TypedSignalR.Client
{
    internal interface IHubConnectionObserver
    {
        Task OnClosed(Exception? exception);

        Task OnReconnected(string connectionId);

        Task OnReconnecting(Exception? exception);
    }
}
