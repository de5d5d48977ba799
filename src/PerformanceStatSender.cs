/*
 * Samples the duration of the last rendered frame and the round-trip time of a ping message, and
 * reports their averages with the scene name and graphics quality as a client_performance event.
 * Update keeps the frame duration current, and a scheduled callback starts a repeating timer whose
 * ticks record one frame sample and send one ping. The first ping reply triggers an on_start
 * report. OnDestroy sends an on_destroy report built from all samples so far and stops the timer.
 */
using System;
using System.Collections.Generic;
using Common;
using Data;
using Data.Server;
using Data.Server.Game;
using Data.Settings;
using Game;
using Game.Stat;
using JetBrains.Annotations;
using Server;
using UnityEngine;

/// <summary>
/// Отсылает данные о приблизительной производительности устройства
/// </summary>
public class PerformanceStatSender : MonoBehaviour
{
    /// <summary>
    /// NonSerialized keeps this out of the Inspector, so code must assign it; otherwise reports
    /// carry whatever it holds, null by default.
    /// </summary>
    [NonSerialized]
    public string sceneName;

    /// <summary>
    /// Milliseconds between the two most recent Update calls, e.g. about 16.7 at 60 frames per
    /// second.
    /// </summary>
    private double _lastRenderTime;
    private bool _firstSend;
    private ITimerTask _timerTask;

    private const int DataCheckTimer = 20000;
    
    private readonly LazyInjection<IStat> _stat = new LazyInjection<IStat>();
    private LazyInjection<ITimer> _timer = new LazyInjection<ITimer>();
    private LazyInjection<IScheduler> _scheduler = new LazyInjection<IScheduler>();
    private LazyInjection<IServer> _server = new LazyInjection<IServer>();

    /// <summary>
    /// Holds frame durations in milliseconds, one per timer tick; sendData averages them into
    /// render_time.
    /// </summary>
    private List<double> _overallFPS = new List<double>();
    private List<double> _overallPing = new List<double>();
    
    private DateTime _prevTime = DateTime.Now;
    
    private void Start()
    {
        // The first sample is taken 5 seconds after start, then every 20 seconds.
        _scheduler.instance.schedule(5000, onScheduledTimerExecute);
    }

    private void Update()
    {
        _lastRenderTime = (DateTime.Now - _prevTime).TotalMilliseconds;
        _prevTime = DateTime.Now;
    }

    private void onScheduledTimerExecute(object obj)
    {
        // A component destroyed within the first 5 seconds starts no timer, as OnDestroy has run.
        if (this != null)
            _timerTask = _timer.instance.createExecute(DataCheckTimer, task => onTimerExecute());
    }

    private void onTimerExecute()
    {
        _overallFPS.Add(_lastRenderTime);
        var pingTime = DateTime.Now;
        // The elapsed time is read inside the reply callback, so it includes server handling; a
        // ping that never gets a reply adds no sample.
        _server.instance.sendMessage(new SMPing(), (ServerAnswer callback) =>
        {
            var pingResult = (DateTime.Now - pingTime).TotalMilliseconds;
            _overallPing.Add(pingResult);
            // By the first reply both lists hold at least one sample, so on_start always carries
            // render_time and ping unless the ping conversion fails.
            if (!_firstSend)
            {
                sendData("on_start");
                _firstSend = true;
            }
        }, false, false);
    }

    private void OnDestroy()
    {
        sendData("on_destroy");
        if (_timerTask != null)
        {
            _timerTask.stop();
        }
    }

    private void sendData(string phase)
    {
        var data = new StatEvent(StatEventType.client_performance, new List<EventField>());
        data.customFields.Add(new EventField("scene", EventFieldType.gd, sceneName));
        data.customFields.Add(new EventField("phase", EventFieldType.gd, phase));

        var graphicsSettings = TheGame.ioc.getClass<IGameSettings>().settings;
        if (graphicsSettings != null)
        {
            data.customFields.Add(new EventField("settings", EventFieldType.gd, graphicsSettings.graphics_quality.ToString()));
        }
        
        if (_overallFPS.Count > 0)
        {
            double totalFPS = 0;
            for (var i = 0; i < _overallFPS.Count; i++)
            {
                totalFPS += _overallFPS[i];
            }
            // Example: samples 16, 17 and 18 sum to 51 and give 17; the int cast truncates, so an
            // average of 16.9 is sent as 16.
            data.customFields.Add(new EventField("render_time", EventFieldType.ui32, (_overallFPS.Count > 0 ? (int)(totalFPS / (_overallFPS.Count)) : 0)));
        }

        if (_overallPing.Count > 0)
        {
            double totalPing = 0;
            for (var i = 0; i < _overallPing.Count; i++)
            {
                totalPing += _overallPing[i];
            }
            // Convert.ToInt32 rounds to the nearest integer, ties to even, and throws for values
            // outside int range; the empty catch then leaves the ping field out.
            try {
                var pingValue = _overallPing.Count > 0 ? Convert.ToInt32(totalPing / _overallPing.Count) : 0;
                data.customFields.Add(new EventField("ping", EventFieldType.ui32, pingValue));
            } catch {

            }
        }
        
        _stat.instance.sendEvent(data, StatFieldsName.FieldGroups.group_performance);
    }
}
