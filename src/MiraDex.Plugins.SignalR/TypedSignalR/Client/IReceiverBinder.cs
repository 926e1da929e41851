/*
 * Binds a receiver of type T to a connection and returns a disposable handle.
 */
using System;
using Microsoft.AspNetCore.SignalR.Client;

namespace TypedSignalR.Client
{
    internal interface IReceiverBinder<in T> : IReceiverBinder
    {
        IDisposable Bind(HubConnection connection, T receiver);
    }
}
