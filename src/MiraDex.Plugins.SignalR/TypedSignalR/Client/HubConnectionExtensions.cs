#nullable enable

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;

namespace TypedSignalR.Client;

internal static class HubConnectionExtensions
{
    public static THub CreateHubProxy<THub>(this HubConnection connection, CancellationToken cancellationToken = default)
    {
        var factory = HubInvokerFactoryProvider.GetHubInvokerFactory<THub>();
        if (factory is null)
        {
            throw new InvalidOperationException($"Failed to create a hub proxy. TypedSignalR.Client did not generate source code to create a hub proxy, which type is {typeof(THub)}.");
        }

        return factory.CreateHubInvoker(connection, cancellationToken);
    }

    public static IDisposable Register<TReceiver>(this HubConnection connection, TReceiver receiver)
    {
        if (receiver is null)
        {
            throw new ArgumentNullException(nameof(receiver));
        }

        if (typeof(TReceiver) == typeof(IHubConnectionObserver))
        {
            return new HubConnectionObserverSubscription(connection, (IHubConnectionObserver)(object)receiver);
        }

        var binder = ReceiverBinderProvider.GetReceiverBinder<TReceiver>();
        if (binder is null)
        {
            throw new InvalidOperationException($"Failed to register a receiver. TypedSignalR.Client did not generate source code to register a receiver, which type is {typeof(TReceiver)}.");
        }

        var subscription = binder.Bind(connection, receiver);
        if (receiver is IHubConnectionObserver hubConnectionObserver)
        {
            subscription = new CompositeDisposable(new IDisposable[] { subscription, new HubConnectionObserverSubscription(connection, hubConnectionObserver) });
        }
        return subscription;
    }

    private static Dictionary<Type, IHubInvokerFactory> CreateFactories() =>
        new()
        {
            [typeof(global::MiraDex.Core.WebSocket.IReporterMessageHubServerWindows)] = new HubInvokerFactoryFor_global__MiraDex_Core_WebSocket_IReporterMessageHubServerWindows(),
            [typeof(global::MiraDex.Core.WebSocket.IReporterMessageHubServerMac)] = new HubInvokerFactoryFor_global__MiraDex_Core_WebSocket_IReporterMessageHubServerMac()
        };

    private static Dictionary<Type, IReceiverBinder> CreateBinders() =>
        new()
        {
            [typeof(global::MiraDex.Core.WebSocket.IReporterMessageHubClient)] = new BinderFor_global__MiraDex_Core_WebSocket_IReporterMessageHubClient()
        };

    private static class HubInvokerFactoryProvider
    {
        private static readonly Dictionary<Type, IHubInvokerFactory> Factories;

        static HubInvokerFactoryProvider() => Factories = CreateFactories();

        public static IHubInvokerFactory<T>? GetHubInvokerFactory<T>() => Cache<T>.HubInvokerFactory;

        private static class Cache<T>
        {
            public static readonly IHubInvokerFactory<T>? HubInvokerFactory;

            static Cache()
            {
                if (Factories.TryGetValue(typeof(T), out var factory))
                {
                    HubInvokerFactory = factory as IHubInvokerFactory<T>;
                }
            }
        }
    }

    private static class ReceiverBinderProvider
    {
        private static readonly Dictionary<Type, IReceiverBinder> Binders;

        static ReceiverBinderProvider() => Binders = CreateBinders();

        public static IReceiverBinder<T>? GetReceiverBinder<T>() => Cache<T>.ReceiverBinder;

        private static class Cache<T>
        {
            public static readonly IReceiverBinder<T>? ReceiverBinder;

            static Cache()
            {
                if (Binders.TryGetValue(typeof(T), out var binder))
                {
                    ReceiverBinder = binder as IReceiverBinder<T>;
                }
            }
        }
    }

    private sealed class HubConnectionObserverSubscription : IDisposable
    {
        private readonly HubConnection _connection;
        private readonly IHubConnectionObserver _hubConnectionObserver;
        private int _disposed;

        public HubConnectionObserverSubscription(HubConnection connection, IHubConnectionObserver hubConnectionObserver)
        {
            _connection = connection;
            _hubConnectionObserver = hubConnectionObserver;
            _connection.Closed += hubConnectionObserver.OnClosed;
            _connection.Reconnected += hubConnectionObserver.OnReconnected;
            _connection.Reconnecting += hubConnectionObserver.OnReconnecting;
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                _connection.Closed -= _hubConnectionObserver.OnClosed;
                _connection.Reconnected -= _hubConnectionObserver.OnReconnected;
                _connection.Reconnecting -= _hubConnectionObserver.OnReconnecting;
            }
        }
    }

    private sealed class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> _disposables;
        private bool _disposed;
        private readonly object _gate = new();

        public CompositeDisposable() => _disposables = new();
        public CompositeDisposable(IDisposable[] disposables) => _disposables = new(disposables);
        public CompositeDisposable(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(capacity));
            }
            _disposables = new(capacity);
        }

        public void Add(IDisposable item)
        {
            var dispose = false;
            lock (_gate)
            {
                dispose = _disposed;
                if (!_disposed)
                {
                    _disposables.Add(item);
                }
            }
            if (dispose)
            {
                item.Dispose();
            }
        }

        public void Dispose()
        {
            List<IDisposable>? disposables = null;
            lock (_gate)
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                disposables = _disposables;
            }

            foreach (var d in disposables)
            {
                d?.Dispose();
            }

            disposables.Clear();
        }
    }

    private static class HandlerConverter
    {
        public static Func<object[], Task> Convert(Func<Task> handler) =>
            args => handler();
        public static Func<object[], Task> Convert<T1>(Func<T1, Task> handler) =>
            args => handler((T1)args[0]);
        public static Func<object[], Task> Convert<T1, T2>(Func<T1, T2, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1]);
        public static Func<object[], Task> Convert<T1, T2, T3>(Func<T1, T2, T3, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4>(Func<T1, T2, T3, T4, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5>(Func<T1, T2, T3, T4, T5, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6>(Func<T1, T2, T3, T4, T5, T6, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6, T7>(Func<T1, T2, T3, T4, T5, T6, T7, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6, T7, T8>(Func<T1, T2, T3, T4, T5, T6, T7, T8, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10], (T12)args[11]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10], (T12)args[11], (T13)args[12]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10], (T12)args[11], (T13)args[12], (T14)args[13]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10], (T12)args[11], (T13)args[12], (T14)args[13], (T15)args[14]);
        public static Func<object[], Task> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, Task> handler) =>
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10], (T12)args[11], (T13)args[12], (T14)args[13], (T15)args[14], (T16)args[15]);

        public static Func<object[], Task<TResult?>> Convert<TResult>(Func<Task<TResult?>> handler) =>
            async args => await handler().ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, TResult>(Func<T1, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, TResult>(Func<T1, T2, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, TResult>(Func<T1, T2, T3, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, TResult>(Func<T1, T2, T3, T4, T5, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, TResult>(Func<T1, T2, T3, T4, T5, T6, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, T7, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, T7, T8, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10], (T12)args[11]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10], (T12)args[11], (T13)args[12]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10], (T12)args[11], (T13)args[12], (T14)args[13]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10], (T12)args[11], (T13)args[12], (T14)args[13], (T15)args[14]).ConfigureAwait(false);
        public static Func<object[], Task<TResult?>> Convert<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, Task<TResult?>> handler) =>
            async args => await handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], (T8)args[7], (T9)args[8], (T10)args[9], (T11)args[10], (T12)args[11], (T13)args[12], (T14)args[13], (T15)args[14], (T16)args[15]).ConfigureAwait(false);
    }

    [System.CodeDom.Compiler.GeneratedCode("TypedSignalR.Client.CSharp", "6.2.546")]
    private sealed class HubInvokerFor_global__MiraDex_Core_WebSocket_IReporterMessageHubServerWindows : global::MiraDex.Core.WebSocket.IReporterMessageHubServerWindows, global::TypedSignalR.Client.IHubInvoker
    {
        private readonly HubConnection _connection;
        private readonly CancellationToken _cancellationToken;

        public HubInvokerFor_global__MiraDex_Core_WebSocket_IReporterMessageHubServerWindows(HubConnection connection, CancellationToken cancellationToken)
        {
            _connection = connection;
            _cancellationToken = cancellationToken;
        }

        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<string?>> ResolvePath(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<string?>>("ResolvePath", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.CreateTempDirectory.CreateTempDirectoryUseCaseResponse>> CreateTempDirectory() => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.CreateTempDirectory.CreateTempDirectoryUseCaseResponse>>("CreateTempDirectory", Array.Empty<object?>(), _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> SentryUseCase(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("SentryUseCase", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> ZipDirectory(string sourceDirectoryName, string destinationArchiveFileName) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("ZipDirectory", new object?[] { sourceDirectoryName, destinationArchiveFileName }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.Version.CollectVersionResponse>> GetVersions() => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.Version.CollectVersionResponse>>("GetVersions", Array.Empty<object?>(), _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlResponse>> GetUploadUrl(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlResponse>>("GetUploadUrl", new object?[]{ getUploadUrlRequest }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> UploadFilesToAnalyzer(string zipFilePath, global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlResponse getUploadUrlResponse, string? attachmentsFilePath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("UploadFilesToAnalyzer", new object?[] { zipFilePath, getUploadUrlResponse, attachmentsFilePath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketGetAnalysisResultResponse>> GetAnalysisSuggestion(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketGetAnalysisResultResponse>>("GetAnalysisSuggestion", new object?[]{ getUploadUrlRequest }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketEscalateResultResponse>> Escalate(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketEscalateResultResponse>>("Escalate", new object?[]{ getUploadUrlRequest }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketSendWorkedSuggestionsResponse>> SendWorkedSuggestions(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest, global::System.Collections.Generic.List<string> workedSuggestions) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketSendWorkedSuggestionsResponse>>("SendWorkedSuggestions", new object?[]{ getUploadUrlRequest, workedSuggestions }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> UploadAttachmentFile(string sourceFileName, string destinationFileName) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("UploadAttachmentFile", new object?[] { sourceFileName, destinationFileName }, _cancellationToken);
        public global::System.Threading.Tasks.Task CancelCurrentTask() => _connection.InvokeCoreAsync("CancelCurrentTask", Array.Empty<object?>(), _cancellationToken);
        public global::System.Threading.Tasks.Task<string[]> DirectoryGetFiles(string path) => _connection.InvokeCoreAsync<string[]>("DirectoryGetFiles", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<string[]> DirectoryGetDirectories(string path) => _connection.InvokeCoreAsync<string[]>("DirectoryGetDirectories", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<bool> DeleteDirectory(string path) => _connection.InvokeCoreAsync<bool>("DeleteDirectory", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<bool> DeleteFile(string path) => _connection.InvokeCoreAsync<bool>("DeleteFile", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<long> GetFileSize(string path) => _connection.InvokeCoreAsync<long>("GetFileSize", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<bool> CopyFile(string sourceFileName, string destinationFileName) => _connection.InvokeCoreAsync<bool>("CopyFile", new object?[] { sourceFileName, destinationFileName }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.CollectUseCaseResponse>> CollectAll(global::System.Collections.Generic.List<global::MiraDex.Core.CollectStateEnum> listUseCaseNeedToCollect, bool isCrashDumps) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.CollectUseCaseResponse>>("CollectAll", new object?[]{ listUseCaseNeedToCollect, isCrashDumps }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectDeviceLog(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectDeviceLog", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectPerformanceLog(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectPerformanceLog", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectDirectXDiagnosis(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectDirectXDiagnosis", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectSystemInfoLog(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectSystemInfoLog", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectSystemInfoNfo(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectSystemInfoNfo", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectAppEventLog(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectAppEventLog", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectSystemEventLog(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectSystemEventLog", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectApplicationsList32Bit(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectApplicationsList32Bit", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectApplicationsList64Bit(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectApplicationsList64Bit", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectInstalledUpdates(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectInstalledUpdates", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectProcessList(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectProcessList", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectUsbTree(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectUsbTree", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectUsbTreeView(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectUsbTreeView", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectMinidump(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectMinidump", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectDeviceInstallLog(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectDeviceInstallLog", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectProgramDataObvoto(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectProgramDataObvoto", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectProgramDataXSplit(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectProgramDataXSplit", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectAppDataObvoto(string path, bool addSoftDump) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectAppDataObvoto", new object?[] { path, addSoftDump }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectAppDataObsStudio(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectAppDataObsStudio", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectAppDataSlobs(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectAppDataSlobs", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectAppDataStudio(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectAppDataStudio", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectAppDataWaveLink(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectAppDataWaveLink", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectAppDataWaveCast(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectAppDataWaveCast", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> AppXDeploymentServerUseCase(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("AppXDeploymentServerUseCase", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> AppxPackagingOMUseCase(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("AppxPackagingOMUseCase", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.UpdateApplication.GetVersionApplicationResponse>> GetUpdateInformation() => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.UpdateApplication.GetVersionApplicationResponse>>("GetUpdateInformation", Array.Empty<object?>(), _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> DownloadInstaller(string path, string version, string downloadInstallerUrl) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("DownloadInstaller", new object?[] { path, version, downloadInstallerUrl }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> UnzipInstaller(string path, string version) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("UnzipInstaller", new object?[] { path, version }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> RunInstaller(string installerPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("RunInstaller", new object?[] { installerPath }, _cancellationToken);
    }

    [System.CodeDom.Compiler.GeneratedCode("TypedSignalR.Client.CSharp", "6.2.546")]
    private sealed class HubInvokerFactoryFor_global__MiraDex_Core_WebSocket_IReporterMessageHubServerWindows : global::TypedSignalR.Client.IHubInvokerFactory<global::MiraDex.Core.WebSocket.IReporterMessageHubServerWindows>
    {
        public global::MiraDex.Core.WebSocket.IReporterMessageHubServerWindows CreateHubInvoker(HubConnection connection, CancellationToken cancellationToken) => new HubInvokerFor_global__MiraDex_Core_WebSocket_IReporterMessageHubServerWindows(connection, cancellationToken);
    }

    [System.CodeDom.Compiler.GeneratedCode("TypedSignalR.Client.CSharp", "6.2.546")]
    private sealed class HubInvokerFor_global__MiraDex_Core_WebSocket_IReporterMessageHubServerMac : global::MiraDex.Core.WebSocket.IReporterMessageHubServerMac, global::TypedSignalR.Client.IHubInvoker
    {
        private readonly HubConnection _connection;
        private readonly CancellationToken _cancellationToken;

        public HubInvokerFor_global__MiraDex_Core_WebSocket_IReporterMessageHubServerMac(HubConnection connection, CancellationToken cancellationToken)
        {
            _connection = connection;
            _cancellationToken = cancellationToken;
        }

        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<string?>> ResolvePath(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<string?>>("ResolvePath", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.CreateTempDirectory.CreateTempDirectoryUseCaseResponse>> CreateTempDirectory() => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.CreateTempDirectory.CreateTempDirectoryUseCaseResponse>>("CreateTempDirectory", Array.Empty<object?>(), _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> SentryUseCase(string path) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("SentryUseCase", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> ZipDirectory(string sourceDirectoryName, string destinationArchiveFileName) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("ZipDirectory", new object?[] { sourceDirectoryName, destinationArchiveFileName }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.Version.CollectVersionResponse>> GetVersions() => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.Version.CollectVersionResponse>>("GetVersions", Array.Empty<object?>(), _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlResponse>> GetUploadUrl(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlResponse>>("GetUploadUrl", new object?[]{ getUploadUrlRequest }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> UploadFilesToAnalyzer(string zipFilePath, global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlResponse getUploadUrlResponse, string? attachmentsFilePath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("UploadFilesToAnalyzer", new object?[] { zipFilePath, getUploadUrlResponse, attachmentsFilePath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketGetAnalysisResultResponse>> GetAnalysisSuggestion(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketGetAnalysisResultResponse>>("GetAnalysisSuggestion", new object?[]{ getUploadUrlRequest }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketEscalateResultResponse>> Escalate(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketEscalateResultResponse>>("Escalate", new object?[]{ getUploadUrlRequest }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketSendWorkedSuggestionsResponse>> SendWorkedSuggestions(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest, global::System.Collections.Generic.List<string> workedSuggestions) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketSendWorkedSuggestionsResponse>>("SendWorkedSuggestions", new object?[]{ getUploadUrlRequest, workedSuggestions }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> UploadAttachmentFile(string sourceFileName, string destinationFileName) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("UploadAttachmentFile", new object?[] { sourceFileName, destinationFileName }, _cancellationToken);
        public global::System.Threading.Tasks.Task CancelCurrentTask() => _connection.InvokeCoreAsync("CancelCurrentTask", Array.Empty<object?>(), _cancellationToken);
        public global::System.Threading.Tasks.Task<string[]> DirectoryGetFiles(string path) => _connection.InvokeCoreAsync<string[]>("DirectoryGetFiles", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<string[]> DirectoryGetDirectories(string path) => _connection.InvokeCoreAsync<string[]>("DirectoryGetDirectories", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<bool> DeleteDirectory(string path) => _connection.InvokeCoreAsync<bool>("DeleteDirectory", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<bool> DeleteFile(string path) => _connection.InvokeCoreAsync<bool>("DeleteFile", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<long> GetFileSize(string path) => _connection.InvokeCoreAsync<long>("GetFileSize", new object?[] { path }, _cancellationToken);
        public global::System.Threading.Tasks.Task<bool> CopyFile(string sourceFileName, string destinationFileName) => _connection.InvokeCoreAsync<bool>("CopyFile", new object?[] { sourceFileName, destinationFileName }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> SetPermission(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("SetPermission", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.CollectUseCaseResponse>> CollectAll(global::System.Collections.Generic.List<global::MiraDex.Core.CollectStateEnum> listUseCaseNeedToCollect) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.CollectUseCaseResponse>>("CollectAll", new object?[]{ listUseCaseNeedToCollect }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectCrashLogs(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectCrashLogs", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectSparkUpdateLog(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectSparkUpdateLog", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectAppleSystemProfiler(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectAppleSystemProfiler", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectAppleSystemProfilerFull(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectAppleSystemProfilerFull", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectIoreg(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectIoreg", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectQuickTimeComponents(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectQuickTimeComponents", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectSystemLog(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectSystemLog", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectThunderboltDockUtility(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectThunderboltDockUtility", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectGameCaptureHd(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectGameCaptureHd", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectVideoCapture(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectVideoCapture", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectStreamDeck(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectStreamDeck", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectWaveLink(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectWaveLink", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectControlCenter(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectControlCenter", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectObsLink(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectObsLink", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectCameraHub(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectCameraHub", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectScreenLink(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectScreenLink", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectEpocCam(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectEpocCam", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectLaunchTask(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectLaunchTask", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectObvotoLogs(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectObvotoLogs", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectStudioLogs(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectStudioLogs", new object?[] { directoryPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.UpdateApplication.GetVersionApplicationResponse>> GetUpdateInformation() => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<global::MiraDex.Core.UseCases.UpdateApplication.GetVersionApplicationResponse>>("GetUpdateInformation", Array.Empty<object?>(), _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> DownloadInstaller(string path, string version, string downloadInstallerUrl) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("DownloadInstaller", new object?[] { path, version, downloadInstallerUrl }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> UnzipInstaller(string path, string version) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("UnzipInstaller", new object?[] { path, version }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> RunInstaller(string installerPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("RunInstaller", new object?[] { installerPath }, _cancellationToken);
        public global::System.Threading.Tasks.Task<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>> CollectWaveLink3(string directoryPath) => _connection.InvokeCoreAsync<global::MiraDex.Core.WebSocket.ObvotoHubResponse<bool>>("CollectWaveLink3", new object?[] { directoryPath }, _cancellationToken);
    }

    [System.CodeDom.Compiler.GeneratedCode("TypedSignalR.Client.CSharp", "6.2.546")]
    private sealed class HubInvokerFactoryFor_global__MiraDex_Core_WebSocket_IReporterMessageHubServerMac : global::TypedSignalR.Client.IHubInvokerFactory<global::MiraDex.Core.WebSocket.IReporterMessageHubServerMac>
    {
        public global::MiraDex.Core.WebSocket.IReporterMessageHubServerMac CreateHubInvoker(HubConnection connection, CancellationToken cancellationToken) => new HubInvokerFor_global__MiraDex_Core_WebSocket_IReporterMessageHubServerMac(connection, cancellationToken);
    }

    [System.CodeDom.Compiler.GeneratedCode("TypedSignalR.Client.CSharp", "6.2.546")]
    private sealed class BinderFor_global__MiraDex_Core_WebSocket_IReporterMessageHubClient : global::TypedSignalR.Client.IReceiverBinder<global::MiraDex.Core.WebSocket.IReporterMessageHubClient>
    {
        public IDisposable Bind(HubConnection connection, global::MiraDex.Core.WebSocket.IReporterMessageHubClient receiver)
        {
            var subscription = new CompositeDisposable(4);
            subscription.Add(connection.On("ReceiveMessage", new[] { typeof(string) }, HandlerConverter.Convert<string>(receiver.ReceiveMessage)));
            subscription.Add(connection.On("ReceiveError", new[] { typeof(string) }, HandlerConverter.Convert<string>(receiver.ReceiveError)));
            subscription.Add(connection.On("ReceiveCollectFilesReport", new[] { typeof(global::MiraDex.Core.WebSocket.ProgressReport<global::MiraDex.Core.CollectStateEnum>) }, HandlerConverter.Convert<global::MiraDex.Core.WebSocket.ProgressReport<global::MiraDex.Core.CollectStateEnum>>(receiver.ReceiveCollectFilesReport)));
            subscription.Add(connection.On("ReceiveUploadingFilesReport", new[] { typeof(global::MiraDex.Core.WebSocket.ProgressReport) }, HandlerConverter.Convert<global::MiraDex.Core.WebSocket.ProgressReport>(receiver.ReceiveUploadingFilesReport)));
            return subscription;
        }
    }
}
