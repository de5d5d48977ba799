/*
 * One-shot timed callbacks driven by polling. schedule stores a task due at the platform clock
 * plus a delay, and each tickTack call removes every task that is due and invokes it. A task that
 * has fired or been removed can be rearmed with reset, which recomputes its due time from now. The
 * task list is locked whenever tasks are added, removed or scanned.
 */
using System;
using Core;
using Platform;
using System.Collections.Generic;

public class GameScheduler : IScheduler, ITicktackable
{
    private class Task : ISchedulerTask
    {
        public Action<object> method { get; set; }
        public object parameter { get; set; }
        public int timeout { get; set; }
        public DateTime timeToExecute { get; set; }
    }

    private IPlatformStuff _platformStuff;
    private List<ISchedulerTask> _tasks = new List<ISchedulerTask>();

    public GameScheduler(IPlatformStuff platformStuff)
    {
        _platformStuff = platformStuff;
    }

    public ISchedulerTask schedule(int millisecondsFromNow, Action<object> method, object parameter)
    {
        var task = new Task
        {
            method = method,
            parameter = parameter,
            timeout = millisecondsFromNow,
            timeToExecute = _platformStuff.now + TimeSpan.FromMilliseconds(millisecondsFromNow)
        };

        lock (_tasks)
            _tasks.Add(task);

        return task;
    }

    /// <summary>
    /// The task must have been created by this scheduler, because the cast to Task gives null for
    /// any other ISchedulerTask.
    /// </summary>
    public void reset(ISchedulerTask task, int timeout)
    {
        (task as Task).timeout = timeout;
        task.timeToExecute = _platformStuff.now + TimeSpan.FromMilliseconds(task.timeout);
        if (!_tasks.Contains(task))
            lock (_tasks)
                _tasks.Add(task);
    }

    public void remove(ISchedulerTask task)
    {
        lock (_tasks)
            _tasks.Remove(task);
    }

    /// <summary>
    /// Goes negative once the task is overdue: a task scheduled for 500 ms at time T gives 300 at
    /// T+200 and -100 at T+600.
    /// </summary>
    public int until(ISchedulerTask task)
    {
        return (int)(task.timeToExecute - _platformStuff.now).TotalMilliseconds;
    }

    public void tickTack()
    {
        if (_tasks.Count == 0)
            return;

        var expiredTask = new List<ISchedulerTask>();
        lock (_tasks)
        {
            var i = 0;
            while (i < _tasks.Count)
            {
                var task = _tasks[i];
                if (task.timeToExecute <= _platformStuff.now)
                {
                    expiredTask.Add(task);
                    _tasks.RemoveAt(i);
                }
                else
                    i++;
            }
        }

        // Callbacks run after the lock is released and the scan is finished, so they may schedule
        // or remove tasks themselves.
        foreach (var task in expiredTask)
            task.method(task.parameter);
    }
}
