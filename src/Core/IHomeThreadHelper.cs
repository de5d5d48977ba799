using System;
using System.Collections;
using System.Threading;

/// <summary>
/// A wait step of a home-thread coroutine: the coroutine stays on it until ready turns true.
/// </summary>
public interface ICoroutineInstruction
{
    bool ready { get; }
}

public interface ICancelable
{
    void cancel();
}

/// <summary>
/// A running home-thread coroutine; ready once it ends or is cancelled.
/// </summary>
public interface ICoroutineState : ICoroutineInstruction, ICancelable
{
}

public interface ICoroutineResult<T> : ICoroutineInstruction
{
    T result { get; }
}

public interface IWaitWithTimeout
{
    bool timeout { get; }

    /// <summary>
    /// Blocks the calling thread until the wait ends; false when it ended by timeout.
    /// </summary>
    bool waitDone()
    {
        var instruction = this as ICoroutineInstruction;
        while (instruction != null && !instruction.ready)
            Thread.Sleep(10);
        return !timeout;
    }
}

/// <summary>
/// Runs actions and coroutines on the main (home) thread; actions may be queued from any thread.
/// </summary>
public interface IHomeThreadHelper
{
    void execute(Action<object> action, object parameter = null);

    ICoroutineState executeCoroutine(IEnumerator coroutine, Action onDone = null);

    /// <summary>
    /// Drops the queued actions and cancels the running coroutines.
    /// </summary>
    void clean();
}
