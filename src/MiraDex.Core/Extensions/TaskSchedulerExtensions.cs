/*
 * Lets an async method write await scheduler.SwitchTo() to continue the rest of the method on the
 * given TaskScheduler. SwitchTo builds a TaskSchedulerAwaitable, whose GetAwaiter hands out a
 * TaskSchedulerAwaiter. The await reads IsCompleted to skip the hop when the method is already on
 * a plain pool thread, and otherwise queues the continuation through UnsafeOnCompleted.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MiraDex.Core.Extensions;

public static class TaskSchedulerExtensions
{
    public static TaskSchedulerAwaitable SwitchTo(this TaskScheduler taskScheduler, bool alwaysSchedule = false)
    {
        return new TaskSchedulerAwaitable(taskScheduler, alwaysSchedule);
    }

    public readonly struct TaskSchedulerAwaiter : ICriticalNotifyCompletion
    {
        private readonly TaskScheduler _scheduler;

        private readonly bool _alwaysSchedule;

        public TaskSchedulerAwaiter(TaskScheduler scheduler, bool alwaysSchedule = false)
        {
            _scheduler = scheduler;
            _alwaysSchedule = alwaysSchedule;
        }

        private void Schedule(Action continuation)
        {
            Task.Factory.StartNew(continuation, CancellationToken.None, TaskCreationOptions.None, _scheduler);
        }

        public bool IsCompleted
        {
            get
            {
                // True only when no forced hop is requested and the current thread is already a
                // default-scheduler pool thread with no SynchronizationContext, so the await
                // continues inline.
                bool matchesCurrentSynchronizationContext = !_alwaysSchedule &&
                                                            _scheduler == TaskScheduler.Default &&
                                                            TaskScheduler.Current == TaskScheduler.Default &&
                                                            Thread.CurrentThread.IsThreadPoolThread &&
                                                            SynchronizationContext.Current == null;
                return matchesCurrentSynchronizationContext;
            }
        }

        public void GetResult()
        {
        }

        public void OnCompleted(Action continuation)
        {
            // await on an ICriticalNotifyCompletion awaiter calls UnsafeOnCompleted, so only a
            // direct call reaches this.
            throw new NotImplementedException("OnCompleted");
        }

        public void UnsafeOnCompleted(Action continuation)
        {
            if (_scheduler == TaskScheduler.Default)
            {
                // preferLocal favors the current pool thread's local queue; this call captures no
                // ExecutionContext.
                ThreadPool.UnsafeQueueUserWorkItem(callBack => callBack(), continuation, preferLocal: true);
                return;
            }

            // SuppressFlow throws if flow is already suppressed, hence this check; suppressing
            // keeps StartNew from capturing the context, and the finally restores flow even if
            // Schedule throws.
            if (ExecutionContext.IsFlowSuppressed())
            {
                Schedule(continuation);
            }
            else
            {
                ExecutionContext.SuppressFlow();
                try
                {
                    Schedule(continuation);
                }
                finally
                {
                    ExecutionContext.RestoreFlow();
                }
            }
        }
    }

    public readonly struct TaskSchedulerAwaitable
    {
        private readonly TaskSchedulerAwaiter _awaiter;

        public TaskSchedulerAwaitable(TaskScheduler scheduler, bool alwaysSchedule = false)
        {
            _awaiter = new TaskSchedulerAwaiter(scheduler, alwaysSchedule);
        }

        public TaskSchedulerAwaiter GetAwaiter()
        {
            return _awaiter;
        }
    }
}
