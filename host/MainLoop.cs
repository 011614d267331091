/*
 * Runs queued actions one at a time on a single background thread that acts as the app's main
 * thread, and exposes that queue as a SynchronizationContext, a MAUI dispatcher and its provider.
 * Post, Dispatch, DispatchDelayed and timer ticks only enqueue. Send and Invoke enqueue and then
 * block the caller until the action ends, or run it inline when already on the loop. All work
 * therefore runs in the order it reached the shared BlockingCollection.
 */
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace PublicHousingApp.Host;

/// <summary>
/// The phone's main (UI) thread: one thread running queued work in order, with a
/// SynchronizationContext so that awaits in the app come back to it.
/// </summary>
public sealed class MainLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;

    public MainLoop()
    {
        _thread = new Thread(() =>
        {
            // Installing itself as this thread's context makes awaits begun on the loop resume
            // through Post, back onto the queue.
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // A failing posted action is logged and the loop goes on to the next one;
                    // Invoke's wrapper catches first, so its errors reach the waiting caller
                    // instead.
                    var error = ex.GetBaseException();
                    Console.WriteLine($"[Error] {error.GetType().Name}: {error.Message}");
                }
            }
        }) { IsBackground = true, Name = "Main" };
        _thread.Start();
    }

    public bool IsMainThread => Thread.CurrentThread == _thread;

    public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

    public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

    /// <summary>
    /// Runs the work on the main thread and waits for it, as a tap does.
    /// </summary>
    public void Invoke(Action action)
    {
        // Running inline is required here: queueing and then waiting on the loop thread would
        // block the only thread that could run the action.
        if (IsMainThread)
        {
            action();
            return;
        }

        var done = new TaskCompletionSource();
        _queue.Add(() =>
        {
            try
            {
                action();
                done.SetResult();
            }
            catch (Exception ex)
            {
                done.SetException(ex);
            }
        });
        // GetResult rethrows the action's own exception, not an AggregateException wrapping it.
        done.Task.GetAwaiter().GetResult();
    }

    public T Invoke<T>(Func<T> func)
    {
        T result = default;
        Invoke(() => { result = func(); });
        return result;
    }

    bool IDispatcher.IsDispatchRequired => !IsMainThread;

    bool IDispatcher.Dispatch(Action action)
    {
        _queue.Add(action);
        return true;
    }

    bool IDispatcher.DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => _queue.Add(action));
        return true;
    }

    IDispatcherTimer IDispatcher.CreateTimer() => new Timer(this);

    IDispatcher IDispatcherProvider.GetForCurrentThread() => this;

    sealed class Timer : IDispatcherTimer
    {
        readonly MainLoop _loop;
        System.Threading.Timer _timer;

        public Timer(MainLoop loop) => _loop = loop;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            // The threading timer fires on the thread pool and only enqueues, so Tick runs on the
            // main thread; with IsRepeating false the period is infinite and it ticks once, having
            // stopped first.
            _timer = new System.Threading.Timer(_ => _loop._queue.Add(() =>
            {
                if (!IsRepeating)
                    Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
