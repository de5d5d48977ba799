/*
 * Keeps one stored scheduler task per string id. For server-timed work it either waits until a
 * server timestamp passes or, once the timestamp is past, sends a server command and checks again
 * with growing delays. Both sheduleTask overloads end in the millisecond one, which keeps a
 * pending task if it fires no later than the new request. updateScheduler marks the id idle before
 * running the callback, and per-id retry counts drive getReCheckTimeout.
 */
using System;
using System.Collections.Generic;
using Data.Server;
using Platform;
using Platform.Log;
using Server;

public class ModelsScheduleUpdater : IModelsScheduleUpdater
{
    private const string LogTag = "ModelCooldownUpdater";
    private const int MinReCheckTimeout = 1500;
    private const int MaxReCheckTimeout = 60000;
    private const int MinReCheckTimeoutCount = 3;
    private const int MaxReCheckTimeoutCount = 10;
    private const int CheckInsureTimeout = 300;

    private readonly ILog _log;
    private readonly IScheduler _scheduler;
    private readonly IServerTime _serverTime;
    private readonly IServer _server;

    private readonly LazyInjection<IPlatformStuff> _platform = new LazyInjection<IPlatformStuff>();

    private Dictionary<string, ISchedulerTask> _tasks = new Dictionary<string, ISchedulerTask>();
    private Dictionary<string, uint> _tryCount = new Dictionary<string, uint>();

    public ModelsScheduleUpdater(ILog log, IScheduler scheduler, IServerTime serverTime, IServer server)
    {
        _log = log;
        _scheduler = scheduler;
        _serverTime = serverTime;
        _server = server;
    }

    public void sheduleTask(string id, int time, Action taskCallback)
    {
        // An existing task due no later than now + time wins and the new request is dropped, so
        // repeated calls can only move a task earlier.
        if (_tasks.ContainsKey(id) && _tasks[id] != null)
        {
            var timeTuncated = _platform.instance.now.AddMilliseconds(time);
            if (_tasks[id].timeToExecute <= timeTuncated)
            {
                return;
            }
        }

        // This also resets the retry count, but only when a live task is stored for the id.
        cancelTask(id);

        _log.Log(LogTag, string.Format("Schedule task id <{0}> in {1}ms", id, time));

        _tasks[id] = _scheduler.schedule(time, updateScheduler, Tuple.Create(id, taskCallback));
    }

    public void sheduleTask(string id, long serverTimestamp, Func<SMBase> getServerCommandFunc, Action taskCallback)
    {
        var time = 0;
        // A timestamp already in the past means the command is sent again and the next check waits
        // according to the retry count. A timestamp equal to now takes the else branch and waits
        // only CheckInsureTimeout.
        if (serverTimestamp < _serverTime.nowTimestamp)
        {
            var sm = getServerCommandFunc();
            _server.sendMessage(sm);

            if (!_tryCount.ContainsKey(id))
            {
                _tryCount[id] = 0;
            }

            _tryCount[id]++;
            time = getReCheckTimeout(_tryCount[id]);
        }
        else
        {
            _tryCount[id] = 0;

            // Timestamps are treated as seconds here. For example, 10 s ahead gives 10000 + 300 =
            // 10300 ms, which puts the check just after that moment.
            var timeToStartMili = (serverTimestamp - _serverTime.nowTimestamp) * 1000;
            time = (int)timeToStartMili + CheckInsureTimeout;
        }

        sheduleTask(id, time, taskCallback);
    }

    public void cancelTask(string id)
    {
        if (!_tasks.ContainsKey(id) || _tasks[id] == null) return;

        _log.Log(LogTag, string.Format("Cancel task id <{0}>", id));

        _scheduler.remove(_tasks[id]);

        _tasks[id] = null;
        _tryCount[id] = 0u;
    }

    public void cancelAll()
    {
        _log.Log(LogTag, "Cancel all");

        foreach (var task in _tasks)
        {
            _scheduler.remove(task.Value);
        }

        _tasks.Clear();
        _tryCount.Clear();
    }

    /// <summary>
    /// Tries 1 to 3 wait 1500 ms, and each later try adds 5850 ms: try 4 gives 7350 and try 12
    /// gives 54150. From try 13 on, the wait is capped at 60000.
    /// </summary>
    private int getReCheckTimeout(uint tryCount)
    {
        if (tryCount <= MinReCheckTimeoutCount)
        {
            return MinReCheckTimeout;
        }
        
        tryCount -= MinReCheckTimeoutCount;
        if (tryCount >= MaxReCheckTimeoutCount)
        {
            return MaxReCheckTimeout;
        }

        return (int)(MinReCheckTimeout + 5850 * tryCount);
    }

    /// <summary>
    /// Clears the id's slot before running the callback. That way a callback that schedules the
    /// same id again is not blocked by the check in sheduleTask, and its retry count is not reset
    /// through cancelTask.
    /// </summary>
    private void updateScheduler(object parameterTuple)
    {
        var parameter = (Tuple<string, Action>)parameterTuple;
        if (parameter != null)
        {
            var id = parameter.Item1;
            var taskAction = parameter.Item2;

            _tasks[id] = null;

            if (taskAction != null)
            {
                taskAction();
            }
        }
    }
}
