/*
 * Schedules callbacks by id, after a time or at a server timestamp, with cancellation.
 */
using System;
using Data.Server;

public interface IModelsScheduleUpdater
{
    void sheduleTask(string id, int time, Action taskCallback);
    void sheduleTask(string id, long serverTimestamp, Func<SMBase> getServerCommandFunc, Action taskCallback);
    void cancelTask(string id);
    void cancelAll();
}
