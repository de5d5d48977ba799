/*
 * Repeating timed callbacks, polled by tickTack. Each task has an interval and a next due time on
 * the platform clock, and only active tasks fire. Tasks are built by innerCreate and kept in one
 * locked list. start rearms a task from now, suspend pauses it in place, and stop removes it. A
 * task created with syncTo copies another task's interval and due time, so the two fire in the
 * same tick.
 */
using System;
using System.Collections.Generic;
using Core;
using Platform;

public class GameTimer : ITimer, ITicktackable
{
    private class Task : ITimerTask
    {
        private readonly GameTimer _parent;

        public Task(GameTimer parent)
        {
            _parent = parent;
        }

        public Action<ITimerTask> method { get; set; }
        public object parameter { get; set; }
        public DateTime timeToExecute { get; set; }
        public bool active { get; set; }
        public double interval { get; set; }

        public void start()
        {
            timeToExecute = _parent.calculateNextTime(interval);
            active = true;
        }

        public void stop()
        {
            _parent.remove(this);
        }

        public void suspend()
        {
            active = false;
        }

        public ITimer timer { get { return _parent; } }
    }

    private List<ITimerTask> tasks_ = new List<ITimerTask>();
    private IPlatformStuff _platformStuff;

    public GameTimer(IPlatformStuff platformTime)
    {
        _platformStuff = platformTime;
    }

    public DateTime calculateNextTime(double intervalInMilliseconds)
    {
        return _platformStuff.now + TimeSpan.FromMilliseconds(intervalInMilliseconds);
    }

    /// <summary>
    /// Runs the callback once right away on the caller's thread, then leaves the task active so it
    /// repeats every interval.
    /// </summary>
    public ITimerTask createExecute(int intervalInMilliseconds, Action<ITimerTask> method)
    {
        var t = innerCreate(method, true, intervalInMilliseconds, calculateNextTime(intervalInMilliseconds));
        t.method(t);
        return t;
    }

    public ITimerTask create(int intervalInMilliseconds, bool autostart, Action<ITimerTask> method)
    {
        return innerCreate(method, autostart, intervalInMilliseconds, calculateNextTime(intervalInMilliseconds));
    }

    public ITimerTask create(ITimerTask syncTo, bool autostart, Action<ITimerTask> method)
    {
        return innerCreate(method, autostart, syncTo.interval, syncTo.timeToExecute);
    }

    private ITimerTask innerCreate(Action<ITimerTask> method, bool autostart, double interval, DateTime timeToExecute)
    {
        var t = new Task(this)
        {
            method = method,
            active = autostart,
            interval = interval,
            timeToExecute = timeToExecute
        };

        lock (tasks_)
            tasks_.Add(t);

        return t;
    }

    public void remove(ITimerTask task)
    {
        lock (tasks_)
            tasks_.Remove(task);
    }

    //--core
    public void tickTack()
    {
        if (tasks_.Count == 0) return;

        var expiredTask = new List<ITimerTask>();
        lock (tasks_)
        {
            var i = 0;
            while (i < tasks_.Count)
            {
                var task = tasks_[i];
                // The next due time is counted from now, not from the missed due time, so late
                // ticks are not replayed: with a 1000 ms interval, a tick at T+1030 sets the next
                // run to T+2030.
                if (task.active && task.timeToExecute <= _platformStuff.now)
                {
                    expiredTask.Add(task);
                    task.timeToExecute = calculateNextTime(task.interval);
                }
                else
                    i++;
            }
        }
        // Callbacks run outside the lock, so they may create, stop or suspend tasks.
        foreach (var task in expiredTask)
            task.method(task);
    }
}
