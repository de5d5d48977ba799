/*
 * Forwards game milestone events from the event dispatcher to Unity Analytics custom events. init
 * subscribes handlers for tutorial, intro and region completion. Each handler logs the milestone
 * and sends an analytics event only when the game controller reports a production server.
 */
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;
using Core;

public static class UnityAnalyticsInitialization
{
    public static void init()
    {
        TheGame.ioc.getClass<IEventDispatcher>().addEventListener("tutorial_complete", onTutorialComplete);
        TheGame.ioc.getClass<IEventDispatcher>().addEventListener("intro_complete", onIntroComplete);
        TheGame.ioc.getClass<IEventDispatcher>().addEventListener("region_complete", onRegionComplete);
    }


    private static void onLevelUp(object levelObj)
    {
        try
        {
            var level = 0;
            // The level is accepted from any object whose text parses as an integer, such as the
            // string "12" or a boxed 12; null or non-numeric input sends nothing.
            if ((levelObj != null) && int.TryParse(levelObj.ToString(), out level))
            {
                TheGame.ioc.getClass<ILog>().LogFormat("UnityAnalytics", "Level up: {0}", level);
                if (TheGame.ioc.getClass<Game.IGameController>().isProdServer())
                {
                    Analytics.CustomEvent("LevelUp", new Dictionary<string, object> { { "level", level } });
                }
            }
        }
        catch (Exception ex)
        { }
    }

    private static void onTutorialComplete(Object na)
    {
        // As in every handler here, any exception is caught and discarded, so a failing analytics
        // or logging call never propagates back to the dispatcher that invoked the handler.
        try
        {
            TheGame.ioc.getClass<ILog>().Log("UnityAnalytics", "Tutorial complete");
            if (TheGame.ioc.getClass<Game.IGameController>().isProdServer())
            {
                Analytics.CustomEvent("TutorialComplete");
            }
        }
        catch (Exception ex)
        { }
    }

    private static void onIntroComplete(Object na)
    {
        try
        {
            TheGame.ioc.getClass<ILog>().Log("UnityAnalytics", "Intro complete");
            if (TheGame.ioc.getClass<Game.IGameController>().isProdServer())
            {
                Analytics.CustomEvent("IntroComplete");
            }
        }
        catch (Exception ex)
        { }
    }

    private static void onRegionComplete(Object na)
    {
        try
        {
            TheGame.ioc.getClass<ILog>().Log("UnityAnalytics", "Region complete");
            if (TheGame.ioc.getClass<Game.IGameController>().isProdServer())
            {
                Analytics.CustomEvent("RegionComplete");
            }
        }
        catch (Exception ex)
        { }
    }
}
