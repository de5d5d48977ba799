/*
 * Server reboot countdown model with a settable times-shown counter and an update event.
 */
using System;
using Data;

namespace Game
{
    public interface IRebootHintModel : IServerModel, IDisposable
    {
        event Action onRebootTimeUpdated;

        long secondsTillReboot { get; }

        int timesShown { get; set; }
    }
}
