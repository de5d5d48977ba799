/*
 * Bridges server data events to game-side listeners. The constructor subscribes to the server's
 * onBeforeData and onData events, and Dispose removes those subscriptions and shuts down both
 * routers. When before-data arrives, the before-stage trackers run on the user part of the event.
 * When data arrives, onBeforeStateChanged fires, then the general router handles the whole event,
 * then onAfterStateChanged fires, and finally the path-based user-state handlers and after-stage
 * trackers receive their slices. Trackers are stored per path in plain lists, so adding the same
 * handler twice makes it run twice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Common;

using Core;

using Server;

namespace Game
{
    /// <summary>
    /// A separate handler type, so the _userStateHandlers router built over it stays apart from the
    /// general router. It only passes the path on to its base.
    /// </summary>
    internal class UserStateHandlerAttribute : ServerMessageHandler
    {
        public UserStateHandlerAttribute(string path)
            : base(path)
        {
        }
    }

    public class ServerModel: IServerModel, IDisposable
    {
        private const string LogTag = "LogTag";
        protected readonly IServer _server;
        protected readonly ServerMessageRouter<ServerMessageHandler> _messageRouter;
        private readonly ServerMessageRouter<UserStateHandlerAttribute> _userStateHandlers;

        /// <summary>
        /// Maps a path to the handlers that run after routing, each receiving the matching part of
        /// the user update. A path keeps its entry even after all of its handlers are removed.
        /// </summary>
        private readonly Dictionary<string, List<Action<string, Dictionary<string, object>>>> _userStateTracking =
                new Dictionary<string, List<Action<string, Dictionary<string, object>>>>();
        /// <summary>
        /// Same shape as the after-stage map, but these handlers run from onBeforeServerData.
        /// </summary>
        private readonly Dictionary<string, List<Action<string, Dictionary<string, object>>>> _beforeUserStateTracking =
                new Dictionary<string, List<Action<string, Dictionary<string, object>>>>();
        /// <summary>
        /// Passed to ObjectUtils.firstByPath for every user-state route lookup.
        /// </summary>
        private readonly bool _ignoreMergeCommand;

        /// <summary>
        /// The names the subclasses send through; all are the one server.
        /// </summary>
        protected IServer Server { get { return _server; } }
        protected IServer server { get { return _server; } }
        protected IServer commandSender { get { return _server; } }

        /// <summary>
        /// Calls the one-argument overload when no callback is given, instead of passing null
        /// through.
        /// </summary>
        protected void sendMessage(Data.Server.SMBase message, Action<ServerAnswer> callback = null)
        {
            if (callback == null)
                _server.sendMessage(message);
            else
                _server.sendMessage(message, callback);
        }

        protected void sendImportantMessage(Data.Server.SMBase message)
        {
            _server.sendImportantMessage(message);
        }

        public event Action<Dictionary<string, object>> onBeforeStateChanged;
        public event Action<Dictionary<string, object>> onAfterStateChanged;

        /// <summary>
        /// Subscribes to the server here, so an instance keeps receiving data until Dispose removes
        /// the subscriptions.
        /// </summary>
        public ServerModel(ILog log, IServer server, bool ignoreMergeCommand = false)
        {
            _server = server;
            _ignoreMergeCommand = ignoreMergeCommand;
            _messageRouter = new ServerMessageRouter<ServerMessageHandler>(log, this, LogTag, false);
            _userStateHandlers = new ServerMessageRouter<UserStateHandlerAttribute>(log, this, LogTag + "-userState", false);
            _server.onData += onServerData;
            _server.onBeforeData += onBeforeServerData;
        }

        /// <summary>
        /// Unsubscribes from the server before shutting down the routers, so no further data is
        /// routed into them.
        /// </summary>
        public virtual void Dispose()
        {
            _server.onData -= onServerData;
            _server.onBeforeData -= onBeforeServerData;
            _messageRouter.shutdown();
            _userStateHandlers.shutdown();
        }
        /// <summary>
        /// Either handler may be null, in which case it is skipped. The before handler runs from
        /// onBeforeServerData, and the other runs after routing inside dispatchUserUpdates.
        /// </summary>
        public void stateChangeTrack(string userPath, Action<string, Dictionary<string, object>> beforeHandler, Action<string, Dictionary<string, object>> handler)
        {
            if (beforeHandler != null)
            {
                addToStateTracked(userPath, beforeHandler, _beforeUserStateTracking);
            }

            if (handler != null)
            {
                addToStateTracked(userPath, handler, _userStateTracking);
            }
        }

        public void stateChangeTrack(string userPath, Action<string, Dictionary<string, object>> handler)
        {
            addToStateTracked(userPath, handler, _userStateTracking);
        }

        /// <summary>
        /// Creates the list for a path the first time that path is used. Handlers are appended
        /// without a duplicate check.
        /// </summary>
        private void addToStateTracked(string path, Action<string, Dictionary<string, object>> handler, 
            Dictionary<string, List<Action<string, Dictionary<string, object>>>> stateTracking)
        {
            List<Action<string, Dictionary<string, object>>> handlers;
            if (!stateTracking.TryGetValue(path, out handlers))
            {
                handlers = new List<Action<string, Dictionary<string, object>>>();
                stateTracking.Add(path, handlers);
            }

            handlers.Add(handler);
        }

        /// <summary>
        /// Removes one occurrence of each handler that is given. Path entries stay in the
        /// dictionaries even when their lists become empty.
        /// </summary>
        public void stateChangeTrackCancel(string userPath, Action<string, Dictionary<string, object>> beforeHandler, Action<string, Dictionary<string, object>> handler)
        {
            List<Action<string, Dictionary<string, object>>> handlers;
            if (beforeHandler != null)
            {
                if (!_beforeUserStateTracking.TryGetValue(userPath, out handlers))
                {
                    return;
                }
                handlers.Remove(beforeHandler);
            }

            if (handler != null)
            {
                if (!_userStateTracking.TryGetValue(userPath, out handlers))
                {
                    return;
                }
                handlers.Remove(handler);
            }
        }

        public void stateChangeTrackCancel(string userPath, Action<string, Dictionary<string, object>> handler)
        {
            List<Action<string, Dictionary<string, object>>> handlers;
            if (!_userStateTracking.TryGetValue(userPath, out handlers))
            {
                return;
            }

            handlers.Remove(handler);
        }

        /// <summary>
        /// Runs only the before-stage trackers on the user part of the event. The routers and the
        /// state-changed events wait for onServerData.
        /// </summary>
        protected virtual void onBeforeServerData(string command, Dictionary<string, object> serverEvent)
        {
            var updates = ServerMessageUtility.getUserFromEvent(serverEvent);
            foreach (var stateTracker in _beforeUserStateTracking)
            {
                handleStateTrackers(command, updates, stateTracker);
            }
        }

        protected virtual void onServerData(string command, Dictionary<string, object> serverEvent)
        {
            // Extracts the user part before any listener runs, and the user-state dispatch at the
            // end uses this same extracted value.
            var updates = ServerMessageUtility.getUserFromEvent(serverEvent);
            
            
            if (onBeforeStateChanged != null)
            {
                onBeforeStateChanged(serverEvent);
            }

            _messageRouter.routeMessage(serverEvent);

            if (onAfterStateChanged != null)
            {
                onAfterStateChanged(serverEvent);
            }

            dispatchUserUpdates(command, updates);
        }


        /// <summary>
        /// For each registered user-state route, takes the first dictionary found at that path and
        /// routes it only when one is found, so handlers never receive null. After-stage trackers
        /// run after all routes have been handled.
        /// </summary>
        protected virtual void dispatchUserUpdates(string command, Dictionary<string, object> updates)
        {
            foreach (var route in _userStateHandlers.registeredRouts)
            {
                var updatedStateByCommand = ObjectUtils.firstByPath<Dictionary<string, object>>(updates, route, _ignoreMergeCommand);
                if (updatedStateByCommand == null)
                {
                    continue;
                }
                _userStateHandlers.routeMessage(route, updatedStateByCommand);
            }

            foreach (var stateTracker in _userStateTracking)
            {
                handleStateTrackers(command, updates, stateTracker);
            }
        }

        /// <summary>
        /// Calls the tracker's handlers for every dictionary that ObjectUtils.forAllByPath finds at
        /// the tracker's path. An exception from a handler is sent to Flogs with this type's name
        /// and does not stop the remaining handlers. Adding or removing trackers from inside a
        /// handler changes a collection that is being enumerated, and that enumerator exception is
        /// raised outside the try.
        /// </summary>
        private void handleStateTrackers(string command, Dictionary<string, object> updates, KeyValuePair<string, List<Action<string, Dictionary<string, object>>>> stateTracker)
        {
            ObjectUtils.forAllByPath(updates, (Dictionary<string, object> update) =>
            {
                foreach (var handler in stateTracker.Value)
                {
                    try
                    {
                        var sw = Stopwatch.StartNew();
                        handler.Invoke(command, update);
                        sw.Stop();
                    }
                    catch (Exception e)
                    {
                        Flogs.SendErrorToFlog("ServerModel_handler_exception", new string[] { GetType().Name, e.ToString() });
                    }
                }
            }, stateTracker.Key);
        }
    }
}
