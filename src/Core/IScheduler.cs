using System;
using Core;

/// <summary>
/// A call due once at timeToExecute.
/// </summary>
public interface ISchedulerTask
{
    Action<object> method { get; set; }
    object parameter { get; set; }
    int timeout { get; }
    DateTime timeToExecute { get; set; }
}

/// <summary>
/// Runs each scheduled call once, on the tick after it falls due (GameScheduler).
/// </summary>
public interface IScheduler : ITicktackable
{
    ISchedulerTask schedule(int millisecondsFromNow, Action<object> method, object parameter = null);

    /// <summary>
    /// Sets the task due timeout ms from now, and schedules it again if it already ran.
    /// </summary>
    void reset(ISchedulerTask task, int timeout);

    void remove(ISchedulerTask task);

    /// <summary>
    /// Milliseconds until the task is due; negative once it is.
    /// </summary>
    int until(ISchedulerTask task);
}

/// <summary>
/// A repeating call: after each run it is due again one interval later, while active.
/// </summary>
public interface ITimerTask
{
    Action<ITimerTask> method { get; set; }
    object parameter { get; set; }
    DateTime timeToExecute { get; set; }
    bool active { get; set; }
    double interval { get; set; }
    ITimer timer { get; }

    void start();
    void suspend();
    void stop();
}

/// <summary>
/// Repeating calls on the tick (GameTimer).
/// </summary>
public interface ITimer : ITicktackable
{
    /// <summary>
    /// Runs method at once, then every interval.
    /// </summary>
    ITimerTask createExecute(int intervalInMilliseconds, Action<ITimerTask> method);

    ITimerTask create(int intervalInMilliseconds, bool autostart, Action<ITimerTask> method);

    /// <summary>
    /// A task with the interval and due time of syncTo, so both run on the same tick.
    /// </summary>
    ITimerTask create(ITimerTask syncTo, bool autostart, Action<ITimerTask> method);

    void remove(ITimerTask task);
}

/// <summary>
/// Sends HTTP requests on the home thread (AsyncHttpClient).
/// </summary>
public interface IAsyncHttpClient
{
    ICoroutineInstruction sendAsync(AsyncHttpRequest request);
}
