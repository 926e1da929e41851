/*
 * Wraps a SignalR HubConnection as a typed client. The constructor creates a server proxy for the
 * current platform (Windows or Mac; the other property stays null) and registers this instance to
 * receive hub callbacks. Initialize starts the connection unless it is already connected, and
 * reports a failure as false instead of throwing. Incoming messages and errors go to the logger,
 * and progress reports are raised again as events. Dispose undoes the callback registration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using Microsoft.AspNetCore.SignalR.Client;
using TypedSignalR.Client;

namespace MiraDex.Plugins.SignalR
{
    public class ReporterMessageClient : IReporterMessageClient, IReporterMessageHubClient, IDisposable
    {
        private readonly HubConnection _hubConnection;
        private readonly ILogger<ReporterMessageClient> _logger;

        /// <summary>
        /// Its token is passed to the server proxy when the proxy is created.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new();
        private readonly IDisposable _subscription;

        public ReporterMessageClient(ILogger<ReporterMessageClient> logger, HubConnection hubConnection)
        {
            _logger = logger;
            _hubConnection = hubConnection;

            if (Constants.IsWindows)
            {
                HubServerWindows = _hubConnection.CreateHubProxy<IReporterMessageHubServerWindows>(_cancellationTokenSource.Token);
            }
            else
            {
                HubServerMac = _hubConnection.CreateHubProxy<IReporterMessageHubServerMac>(_cancellationTokenSource.Token);
            }

            // The returned handle is kept so that Dispose can detach this instance from the
            // connection's callbacks.
            _subscription = _hubConnection.Register<IReporterMessageHubClient>(this);
        }

        /// <summary>
        /// The property pattern is false for a null connection and for any state other than
        /// Connected.
        /// </summary>
        public bool Initialized => _hubConnection is { State: HubConnectionState.Connected };

        /// <summary>
        /// Only one of these two proxies is set, chosen by Constants.IsWindows in the constructor;
        /// the other stays null.
        /// </summary>
        public IReporterMessageHubServerMac HubServerMac { get; }
        public IReporterMessageHubServerWindows HubServerWindows { get; }

        public event EventHandler<ProgressReport<CollectStateEnum>>? ReceiveCollectFilesReportEvent;
        public event EventHandler<ProgressReport>? ReceiveUploadingFilesReportEvent;

        public void Dispose()
        {
            _subscription.Dispose();
        }

        public async Task<bool> Initialize()
        {
            _logger.LogInformation(@"Initialize WebSocket");
            // If the connection is already connected, this returns true without starting it again.
            if (Initialized)
            {
                return true;
            }

            try
            {
                await _hubConnection.StartAsync();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, @"Failed to initialize WebSocket");
                return false;
            }
        }

        public Task ReceiveMessage(string message)
        {
            _logger.LogInformation(message);
            return Task.CompletedTask;
        }

        public Task ReceiveError(string message)
        {
            _logger.LogError(message);
            return Task.CompletedTask;
        }

        public Task ReceiveCollectFilesReport(ProgressReport<CollectStateEnum> progressReport)
        {
            // With no subscribers the report is dropped.
            ReceiveCollectFilesReportEvent?.Invoke(this, progressReport);
            return Task.CompletedTask;
        }

        public Task ReceiveUploadingFilesReport(ProgressReport progressReport)
        {
            ReceiveUploadingFilesReportEvent?.Invoke(this, progressReport);
            return Task.CompletedTask;
        }
    }
}
