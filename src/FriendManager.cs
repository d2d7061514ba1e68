/*
 * Keeps the master user's friend list in memory, in step with the local database and the server.
 * Adding a friend logs that friend in quietly through LoginManager. One-shot handlers then reuse
 * or create the Friend row, register it through FriendsApi and raise OnAddFriend or
 * OnErrorAddFriend. Synchronization loads non-deleted friends from the database and, when online,
 * merges the server's list into it. All state is static and BuildFriendListOffline appends without
 * clearing, so ResetFriendManager is what empties the lists between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Data;
using Utilities;

public static class FriendManager
{
    public static event Action<User> OnAddFriend;
    public static event Action<string> OnErrorAddFriend;
    public static event Action OnUserChangedColor;
    /// <summary>
    /// Ordered friends. After an offline build the last active user sits at index 0. Membership
    /// checks rely on User equality through List.Contains.
    /// </summary>
    public static List<User> FriendList = new List<User>();
    /// <summary>
    /// Server result of a synchronization. AddRange appends to it, and only ResetFriendManager
    /// clears it.
    /// </summary>
    private static List<User> _onlineFriendList = new List<User>();

    public static void ResetFriendManager()
    {
        FriendList.Clear();
        _onlineFriendList.Clear();
    }

    public static void AddFriend(
        string username,
        string password,
        bool rememberUser)
    {
        // Removing before adding leaves exactly one subscription per handler however often this
        // runs, since removing an unattached handler does nothing. The result arrives later
        // through one of the two events.
        LoginManager.OnQuietUserReady -=
            LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -=
            LoginManager_OnQuietUserNotReady;

        LoginManager.OnQuietUserReady +=
            LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady +=
            LoginManager_OnQuietUserNotReady;

        LoginManager.AuthenticateUser(username, password, rememberUser);
    }

    /// <summary>
    /// Same flow as AddFriend, except LoginManager creates a new account instead of authenticating
    /// one.
    /// </summary>
    public static void CreateFriendAccount(Dictionary<string, string> parameters)
    {
        LoginManager.OnQuietUserReady -=
            LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -=
            LoginManager_OnQuietUserNotReady;

        LoginManager.OnQuietUserReady +=
            LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady +=
            LoginManager_OnQuietUserNotReady;

        LoginManager.CreateAccount(parameters);
    }

    /// <summary>
    /// Unsubscribes first so later quiet logins add no friends. An existing row between master and
    /// user is reused even when soft-deleted, which is why IsDeleted is cleared. Otherwise a new
    /// row takes the next free id.
    /// </summary>
    private static void LoginManager_OnQuietUserReady(User user)
    {
        LoginManager.OnQuietUserReady -=
            LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -=
            LoginManager_OnQuietUserNotReady;

        Friend friend = DatabaseManager.GetFriend(LoginManager.MasterUser.Id, user.Id);
        if (friend == null)
        {
            friend = DataEntry.GetInstance<Friend>(DatabaseManager.GetAvailableId<Friend>());
            friend.MasterUser = LoginManager.MasterUser;
        }
        friend.IsDeleted = false; //In case the friend was created before
        friend.User = user;

        // The row is saved and the list updated only on success, so a server failure leaves the
        // database and FriendList untouched.
        FriendsApi.AddFriendOnline(friend,
            () =>
            {
                DatabaseManager.InsertOrUpdate(friend);
                FriendList.Add(user);
                if (OnAddFriend == null)
                {
                    return;
                }
                else
                {
                    OnAddFriend(friend.User);
                }
            },
            (string error) =>
            {
                if (OnErrorAddFriend == null)
                {
                    return;
                }
                else
                {
                    OnErrorAddFriend(error);
                }
            });
    }

    /// <summary>
    /// Passes the failed quiet login on as the error code and message joined by one space.
    /// </summary>
    private static void LoginManager_OnQuietUserNotReady(AuthenticateCallbackError callbackError)
    {
        if (OnErrorAddFriend == null)
        {
            return;
        }
        else
        {
            OnErrorAddFriend(callbackError.ErrorCode + " " + callbackError.ErrorMessage);
        }
    }

    /// <summary>
    /// Loads from the database first so the callback always has local friends.
    /// onFinishSynchronization runs on every path (offline, success or server error) and may be
    /// null.
    /// </summary>
    public static void StartFriendSynchronization(Action onFinishSynchronization)
    {
        BuildFriendListOffline();

        //If there is no internet we still return the friends we have locally.
        if (!NetworkUtilities.IsInternetAvailable())
        {
            onFinishSynchronization?.Invoke();
            return;
        }

        FriendsApi.GetFriendsOnline((List<User> userList) =>
        {
            _onlineFriendList.AddRange(userList);
            CompareFriendsLists();
            CheckFreeIds();

            onFinishSynchronization?.Invoke();
        }, (string error) =>
        {
            AppLog.LogError(error);
            onFinishSynchronization?.Invoke();
        });
    }

    /// <summary>
    /// The server list decides membership. Users online but not local get a new Friend row, their
    /// User row and a list entry. Local users missing online are soft-deleted and removed.
    /// </summary>
    private static void CompareFriendsLists()
    {
        foreach (User user in _onlineFriendList)
        {
            if (!FriendList.Contains(user))
            {
                Friend friend = DataEntry.GetInstance<Friend>(DatabaseManager.GetAvailableId<Friend>());
                friend.MasterUser = LoginManager.MasterUser;
                friend.IsDeleted = false;
                friend.User = user;
                DatabaseManager.InsertOrUpdate(friend);
                DatabaseManager.InsertOrUpdate(user);
                FriendList.Add(user);
            }
        }

        // Walks backwards so RemoveAt does not shift entries still to be visited.
        for (int i = FriendList.Count - 1; i >= 0; i--)
        {
            if (!_onlineFriendList.Contains(FriendList[i]))
            {
                SetFriendDeleted(DatabaseManager.GetFriend(LoginManager.MasterUser.Id, FriendList[i].Id));
                FriendList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Hands the DalviRelIds of every friend plus the master to CheckFreeColors.
    /// </summary>
    private static void CheckFreeIds()
    {
        List<string> usedIds = FriendList.Select(x => x.DalviRelId).ToList();
        usedIds.Add(LoginManager.MasterUser.DalviRelId);
        LoginManager.MasterUser.Settings.CheckFreeColors(usedIds);
    }

    private static void BuildFriendListOffline()
    {
        List<Friend> friends = DatabaseManager.GetFriendList(LoginManager.MasterUser.Id);

        foreach (Friend friend in friends)
        {
            if (friend.IsDeleted)
            {
                continue;
            }

            // The friend whose nickname matches the last active user goes first; the others keep
            // database order.
            if (friend.User.NickName == LoginManager.GetLastActiveUser())
            {
                FriendList.Insert(0, friend.User);
            }
            else
            {
                FriendList.Add(friend.User);
            }
        }
    }

    /// <summary>
    /// Changes the server first. The soft delete, list removal and LoginManager.DeleteUser run only
    /// on success; on failure onError is called and nothing changes locally. onFinish is invoked
    /// without a null check, so it must be given.
    /// </summary>
    public static void DeleteFriend(User user, Action onFinish, Action<string> onError)
    {
        Friend friend = DatabaseManager.GetFriend(LoginManager.MasterUser.Id, user.Id);
        FriendsApi.RemoveFriendOnline(friend,
            () =>
            {
                SetFriendDeleted(friend);

                if (FriendList.Contains(user))
                {
                    FriendList.Remove(user);
                }

                LoginManager.DeleteUser(user);

                onFinish.Invoke();
            }, onError);
    }

    /// <summary>
    /// Soft delete: the row stays with IsDeleted set, so a later add finds and revives it. The
    /// friend's color is released first.
    /// </summary>
    private static void SetFriendDeleted(Friend friend)
    {
        LoginManager.MasterUser.Settings.ClearUserColor(friend.User.DalviRelId);
        friend.IsDeleted = true;
        DatabaseManager.InsertOrUpdate(friend);
    }

    /// <summary>
    /// Relays a color change to subscribers and does nothing when there are none.
    /// </summary>
    public static void UserChangedColor()
    {
        if (OnUserChangedColor == null)
        {
            return;
        }
        OnUserChangedColor();
    }
}
