/*
 * MonoBehaviour that resolves the scheduler and the timer in Start and advances both once per
 * frame from Update.
 */
using Core;
using UnityEngine;
using Platform;

public class GameSchedulerHelper : MonoBehaviour
{
    private IScheduler _scheduler;
    private ITimer _timer;

    public GameSchedulerHelper()
    { }

    void Start()
    {
        _scheduler = TheGame.ioc.getClass<IScheduler>();
        _timer = TheGame.ioc.getClass<ITimer>();
    }

    void Update()
    {
        _scheduler.tickTack();
        _timer.tickTack();
    }
}
