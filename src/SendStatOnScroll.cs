/*
 * Sends one "client_gui_scroll" stat event the first time the attached ScrollRect is scrolled,
 * then saves a remote flag for windowName. If that flag is already non-empty in Start, the
 * component never subscribes to scrolling.
 */
using System.Collections.Generic;
using Game;
using Game.Stat;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class SendStatOnScroll : MonoBehaviour
{
    /// <summary>
    /// Example: a windowName of "shop" gives the key "scroll_shop_send".
    /// </summary>
    const string FlagName = "scroll_{0}_send";

    public string windowName;

    readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
    readonly LazyInjection<IGameModel> _gameModel = new LazyInjection<IGameModel>();
    readonly LazyInjection<IStat> _stat = new LazyInjection<IStat>();

    void Start()
    {
        string sendedFlag = _gameModel.instance.remoteLoad(string.Format(FlagName, windowName));
        if (!string.IsNullOrEmpty(sendedFlag))
        {
            return;
        }
        GetComponent<ScrollRect>().onValueChanged.AddListener(scrolled);
    }

    void scrolled(Vector2 value)
    {
        // The listener is removed first, so continued scrolling sends no more events from this
        // instance.
        GetComponent<ScrollRect>().onValueChanged.RemoveListener(scrolled);
        _stat.instance.sendEvent(new StatEvent("client_gui_scroll", 
                                         new List<EventField>{ new EventField("window_name", EventFieldType.pd, windowName) }),
                                         StatFieldsName.FieldGroups.All);
        _gameModel.instance.remoteSave(string.Format(FlagName, windowName), "1");
    }
}
