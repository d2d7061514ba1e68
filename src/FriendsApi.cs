/*
 * Wraps the three server calls about the master user's friends: list, add and remove. Each one
 * builds its parameters with the master's session token from LoginManager and calls
 * WebService.CallWebService. A failure is reported through onError as "ERROR: " plus the server
 * message, and success through onFinish. The list call also turns the JSON reply into User objects
 * matched to local ids, without saving them.
 */
using Data;
using System;
using System.Collections.Generic;
using Utilities;

public static class FriendsApi
{
    //Get MasterUser's friends.
    public static void GetFriendsOnline(Action<List<User>> onFinish, Action<string> onError)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            {"session", LoginManager.GetUserToken(LoginManager.MasterUser.NickName)},
            {"dev", "YOUR_DEV_ID" }
        };

        ServerRequest requestType = ServerRequest.GetFriends;

        WebService.CallWebService(requestType, parameters, (WebServiceResponse response) =>
        {

            if (!response.Success)
            {
                string error = "ERROR: " + response.Message;
                onError?.Invoke(error);
                return;
            }

            List<User> friends = new List<User>();
            // GetAvailableId is read once and then counted up here. With 12 available and two
            // friends unknown locally, they get 12 and 13, while known friends keep their stored
            // Id.
            int nextFreeId = DatabaseManager.GetAvailableId<User>();

            if (response.Data.HasField("friends"))
            {
                JSONObject friendList = new JSONObject(JSONObject.Type.ARRAY);
                friendList = response.Data.GetField("friends");

                foreach (JSONObject friend in friendList.list)
                {
                    string dalviRelId = string.Empty;

                    if (friend.HasField("partner-keys"))
                    {
                        JSONObject partnerKeys = friend.GetField("partner-keys");
                        if (partnerKeys.HasField("dalvirel-id"))
                        {
                            partnerKeys.GetField(ref dalviRelId, "dalvirel-id", null);
                        }
                    }

                    // A friend without a dalvirel-id is skipped, because that id is what links it
                    // to a local row.
                    if (string.IsNullOrEmpty(dalviRelId))
                    {
                        continue;
                    }

                    UserLoginData localUser = DatabaseManager.GetUserLoginDataByDalvirelId(dalviRelId);
                    int localId = localUser != null ? localUser.Id : nextFreeId++;

                    User user = DataEntry.GetInstance<User>(localId);
                    user.DalviRelId = dalviRelId;

                    // Only fields present in the reply are set; absent ones keep what GetInstance
                    // returned.
                    string email = string.Empty;
                    if (friend.HasField("email"))
                    {
                        friend.GetField(ref email, "email", null);
                        user.Email = email;
                    }

                    string userName = string.Empty;
                    if (friend.HasField("username"))
                    {
                        friend.GetField(ref userName, "username", null);
                        user.UserName = userName;
                    }

                    string firstName = string.Empty;
                    if (friend.HasField("firstName"))
                    {
                        friend.GetField(ref firstName, "firstName", null);
                        user.FirstName = firstName;
                    }

                    string lastName = string.Empty;
                    if (friend.HasField("lastName"))
                    {
                        friend.GetField(ref lastName, "lastName", null);
                        user.LastName = lastName;
                    }

                    string nickname = string.Empty;
                    if (friend.HasField("nickname"))
                    {
                        friend.GetField(ref nickname, "nickname", null);
                        user.NickName = nickname;
                    }

                    friends.Add(user);
                }
            }
            // When the reply has no friends field the list is empty, and FriendManager's merge
            // then treats the master as having no friends. onFinish is invoked without a null
            // check.
            onFinish.Invoke(friends);
        }, false);
    }

    /// <summary>
    /// The friend is identified by the session token stored for its nickname. FriendManager calls
    /// this only after that friend's quiet login has succeeded.
    /// </summary>
    public static void AddFriendOnline(Friend friend, Action onFinish, Action<string> onError)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            {"friendsessionid", LoginManager.GetUserToken(friend.User.NickName)},
            {"session", LoginManager.GetUserToken(LoginManager.MasterUser.NickName) },
            {"dev", "YOUR_DEV_ID" }
        };

        ServerRequest requestType = ServerRequest.AddFriend;

        WebService.CallWebService(requestType, parameters, (WebServiceResponse response) =>
        {
            if (!response.Success)
            {
                string error = "ERROR: " + response.Message;
                onError?.Invoke(error);
                return;
            }

            onFinish?.Invoke();
        }, false);
    }

    /// <summary>
    /// The friend is identified by DalviRelId rather than a session token, so it can be removed
    /// without logging it in. friend must not be null.
    /// </summary>
    public static void RemoveFriendOnline(Friend friend, Action onFinish, Action<string> onError)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            {"dalvirel-id", friend.User.DalviRelId},
            {"session", LoginManager.GetUserToken(LoginManager.MasterUser.NickName) },
            {"dev", "YOUR_DEV_ID" }
        };

        ServerRequest requestType = ServerRequest.DeleteFriend;

        WebService.CallWebService(requestType, parameters, (WebServiceResponse response) =>
        {
            if (!response.Success)
            {
                string error = "ERROR: " + response.Message;
                onError?.Invoke(error);
                return;
            }

            onFinish?.Invoke();
        }, false);
    }
}
