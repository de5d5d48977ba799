/*
 * Loads other players' profile data on demand and notifies callers when it arrives. Requests check
 * the player state's users_info cache first. Single-user requests share one server message per id
 * through _waitingForRequest, and batch requests are tracked as containers in
 * _waitingForRequestList. The users_info state handler runs the queued callbacks, drops completed
 * batches and raises profile_update and onUserUpdate for each updated id, while UsersLibraryReg
 * registers the class in the IoC container under IUsersLibrary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data.GameObjects;
using Data.Server;
using Data.Server.Clan;
using Server;
using UnityEngine;

public interface IUsersLibrary
{
    bool isUserLoaded(string userId);
    void getUsers(string[] userId, Action callback);
    void getUser(string userId, Action<GOUserInfo> onComplete);
    void clear();

    event Action<string> onUserUpdate;
}
public class UsersLibraryReg : IServiceInitializer
{
    public void registerServices(IIoC ioc)
    {
        ioc.register<IUsersLibrary, UsersLibrary>();
    }
}

public class UsersLibrary : Game.ServerModel, IUsersLibrary
{
    /// <summary>
    /// One pending batch from getUsers: the ids still missing, and the callback to run once all
    /// have arrived.
    /// </summary>
    class WaitingUsersListContainer
    {
        public List<string> userId;
        public Action onComplete;
    }

    private const string LogTag = "UsersLibrary";
    private readonly IEventDispatcher _eventDispatcher;
    private readonly Game.IPlayerState _playerState;
    private readonly Server.IServer _server;
    private readonly ILog _log;
    /// <summary>
    /// Callbacks waiting on a single-user request, keyed by user id. A key exists only while a
    /// request for that id is pending.
    /// </summary>
    private Dictionary<string, List<Action<GOUserInfo>>> _waitingForRequest = new Dictionary<string, List<Action<GOUserInfo>>>();
    private List<WaitingUsersListContainer> _waitingForRequestList = new List<WaitingUsersListContainer>();

    public  UsersLibrary(ILog log, Game.IPlayerState playerState, Server.IServer server, IEventDispatcher eventDispatcher) : base(log, server, true)
    {
        _eventDispatcher = eventDispatcher;
        _playerState = playerState;
        _server = server;
        _log = log;
    }

    public bool isUserLoaded(string userId)
    {
        return false;
    }

    /// <summary>
    /// Only ids absent from users_info are requested, e.g. [a, b] with a cached sends a request for
    /// [b] and completes when b arrives. If all are cached, the callback runs synchronously and no
    /// message is sent.
    /// </summary>
    public void getUsers(string[] userId, Action onComplete)
    {
        var waitingUsers = new List<string>();

        for (int i = 0; i < userId.Length; i++)
        {
            if (!_playerState.state.users_info.ContainsKey(userId[i]))
            {
                waitingUsers.Add(userId[i]);
            }
        }

        if (waitingUsers.Count == 0)
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        _waitingForRequestList.Add(new WaitingUsersListContainer() { userId = waitingUsers, onComplete = onComplete });
        _server.sendMessage(new SMLoadUserInfo(waitingUsers));
    }

    public void getUser(string userId, Action<GOUserInfo> onComplete)
    {
        if (_playerState.state.users_info.ContainsKey(userId))
        {
            if (onComplete != null)
            {
                onComplete(_playerState.state.users_info[userId]);
                return;
            }
        }

        bool isSend = false;
        List<Action<GOUserInfo>> waitingUsers = new List<Action<GOUserInfo>>();
        // Only the first waiter for an id sends the request, and later callers join its list, so
        // concurrent requests for one id share one server message.
        if (!_waitingForRequest.TryGetValue(userId, out waitingUsers))
        {
            _waitingForRequest.Add(userId, new List<Action<GOUserInfo>>());
            isSend = true;
        }

        _waitingForRequest[userId].Add(onComplete);

        if(isSend)
        {
            _server.sendMessage(new SMLoadUserInfo(new List<string>() { userId }));
        }
    }

    public void clear()
    {
        // Pending callbacks are dropped without being invoked, and responses that arrive later
        // still raise the update events.
        _waitingForRequest.Clear();
        _waitingForRequestList.Clear();
    }

    /// <summary>
    /// Runs on users_info state updates, with field as the id taken from each key. Callbacks read
    /// that id from users_info by indexer, so the entry must already be present there.
    /// </summary>
    [Game.UserStateHandler("users_info")]
    public void clanUsersUpdate(Dictionary<string, object> users)
    {
        if(users != null && users.Any()) 
        {
            foreach (var item in users)
            {
                var field = Common.MergeObject.getFieldName(item.Key);

                if(_waitingForRequest.ContainsKey(field))
                {
                	var waitingforUser = _waitingForRequest[field];
                	for (int i = 0; i < waitingforUser.Count; i++)
                	{
                	    if ( waitingforUser[i] != null)
                	    {
                	        waitingforUser[i](_playerState.state.users_info[field]);
                	    }
                	}
                	
                    _waitingForRequest.Remove(field);
                }

                //in case we got multiple users
                for (int i = _waitingForRequestList.Count - 1; i >= 0; i--)
                {
                    // Walking backwards lets finished batches be removed inside the loop without
                    // skipping the next one. Each batch drops this id and completes once its list
                    // is empty.
                    var wait = _waitingForRequestList[i];
                    wait.userId.Remove(field);
                    if(wait.userId.Count == 0)
                    {
                        if (wait.onComplete != null)
                        {
                            wait.onComplete();
                        }
                        _waitingForRequestList.Remove(wait);
                    }
                }

                // Both notifications fire for every updated id, whether or not anyone was waiting.
                _eventDispatcher.executeEvent("profile_update", field);

                if (onUserUpdate != null)
                {
                    onUserUpdate(field);
                }
            }
        }
    }

    public event Action<string> onUserUpdate;
}
