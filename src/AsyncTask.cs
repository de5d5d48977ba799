/*
 * Runs an Action on a thread-pool thread and reports its completion as a coroutine instruction;
 * run queues the work and returns a fresh WaitForSignal that the worker raises when the Action
 * ends.
 */
using System;
using System.Threading;
using Common;

public class AsyncTask : ICoroutineInstruction
{
    private Action _method;
    private WaitForSignal _state;

    public AsyncTask(Action method, bool autorun = false)
    {
        _method = method;
        if (autorun)
            run();
    }

    public ICoroutineInstruction run()
    {
        _state = new WaitForSignal();
        ThreadPool.QueueUserWorkItem(worker, _method);
        return _state;
    }

    private void worker(object parameter)
    {

        var method = parameter as Action;
        // Exceptions from the Action are swallowed, so the signal below is still raised and
        // waiters are released.
        try
        {
            method();
        }
        catch
        {
        }
        _state.signal();
    }

    public bool ready { get { return _state.ready; } }
}
