/*
 * Coroutine wait instructions polled through ready: a manual signal, a condition with an optional
 * timeout, an immediate pass, a signal carrying an error flag, and a wall-clock delay.
 */
using System;

public class WaitForSignal : ICoroutineInstruction
{
    public virtual void signal()
    {
        ready = true;
    }
    
    public bool ready { get; private set; }
    public bool completed { get { return ready; } }
}

public class WaitForCondition : ICoroutineInstruction
{
    public Action onReadyTimeout;

    private readonly Func<bool> _condition;
    private readonly DateTime? _timeoutTime;

    /// <summary>
    /// A timeoutMs of zero or less means no timeout; otherwise the deadline is fixed at
    /// construction from the local clock.
    /// </summary>
    public WaitForCondition(Func<bool> condition, int timeoutMs = 0)
    {
        _condition = condition;
        if (timeoutMs > 0)
        {
            _timeoutTime = DateTime.Now.AddMilliseconds(timeoutMs);
        }
    }
    
    public bool ready
    {
        get
        {
            // Past the deadline, ready is true whatever the condition says, and onReadyTimeout
            // runs only once, on the first poll after the deadline.
            if (timeout)
            {
                if (onReadyTimeout != null)
                {
                    onReadyTimeout();
                    onReadyTimeout = null;
                }
                return true;
            }
            return _condition();
        }
    }

    public bool timeout
    {
        get { return _timeoutTime != null && DateTime.Now > _timeoutTime.Value; }
    }
}

public class DontWait : ICoroutineInstruction
{
    public bool ready
    {
        get { return true; }
    }
}

public class WaitForSignalWithError : WaitForSignal
{
    public bool error;

    public virtual void signal(bool error)
    {
        // The error flag is set before ready turns true.
        this.error = error;
        signal();
    }
}

public class WaitSeconds : ICoroutineInstruction
{
    private readonly DateTime _endTime;

    public WaitSeconds(int seconds)
    {
        _endTime = DateTime.Now.AddSeconds(seconds);
    }

    public bool ready
    {
        get
        {
            return DateTime.Now > _endTime;
        }
    }
}
