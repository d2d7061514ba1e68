/*
 * Two-way sync of the current user's golf bag and clubs between the local database and the
 * equipment server. StartSyncEquipment runs SyncEquipment through ThreadingUtilities.Run, and a
 * lock-guarded flag lets one run go at a time; a request that arrives meanwhile is rerun from
 * EndSync. A run fetches the bag when there are dirty entries or no bag has been pulled yet, then
 * compares the newest local and online modification times. If the local side is newer or has dirty
 * data, PushLocalBag merges and sends it; if the online side is newer, UpdateLocalBag rewrites the
 * local copy. The user being synced sits in a static field that the callbacks and helpers read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Newtonsoft.Json;
using Utilities;

internal static class EquipmentSyncManager
{
    #region Fields

    private const int SynchronizationTimerPeriod = 10;
    /// <summary>
    /// Set when a run passes the gate and cleared by EndSync, both under SyncGate; Reset can also
    /// clear it.
    /// </summary>
    private static bool _isSyncInProgress;
    /// <summary>
    /// A sync asked for while one is in progress runs when that one ends.
    /// </summary>
    private static bool _isSyncRequested;
    private static readonly object SyncGate = new object();
    /// <summary>
    /// False until a bag fetch succeeds for the current user; while it is false, a run fetches even
    /// with no dirty entries.
    /// </summary>
    private static bool _bagWasPulled;
    private static string _userToken;
    private static User _user;

    #endregion

    /// <summary>
    ///     Entry Point to Equipment Sync
    /// </summary>
    public static void StartSyncEquipment()
    {
        // An exception reported by the run is only logged.
        ThreadingUtilities.Run(SyncEquipment, null, ex =>
        {
            AppLog.LogException(ex);
            return;
        });
    }

    /// <summary>
    /// After this, the next run fetches the bag again even with no dirty entries. With nobody logged
    /// in (a logout, whose replies WebService.Reset drops) a run in progress is forgotten; while a
    /// user is, a run asked for waits for the one in progress.
    /// </summary>
    public static void Reset()
    {
        _bagWasPulled = false;
        if (LoginManager.CurrentUserData == null)
            _isSyncInProgress = false;
    }

    private static void SyncEquipment()
    {
        lock (SyncGate)
        {
            // A call made during a run records a request, which EndSync turns into one more run; a
            // call made with no run in progress clears it. Example: run A is going, call B sets
            // the request, and A's EndSync starts a new run.
            _isSyncRequested = _isSyncInProgress;
            // With no token, no current user or no internet, the call returns without running and
            // without leaving a request.
            if (_isSyncInProgress || string.IsNullOrEmpty(LoginManager.TokenSelviZo360) ||
                LoginManager.CurrentUserData == null || !LoginManager.IsInternetAvailable)
            {
                return;
            }
            _isSyncInProgress = true;
        }

        // Captured after the gate, so the callbacks can compare against the user this run started
        // for.
        _user = LoginManager.CurrentUserData;
        _userToken = LoginManager.TokenSelviZo360;

        var dirtyData = DatabaseManager.GetDirtyEquipment(_user.Id);
        // Example: with no dirty entries and a bag already pulled, the run ends at once; the first
        // run after Reset always fetches.
        if (dirtyData.Length > 0 || !_bagWasPulled)
        {
            // Both the success and the error callback end with EndSync, so the in-progress flag is
            // released either way.
            SyncUserBag(() =>
            {
                AppLog.Log($"Sync Bag was success. Dirty data length = {dirtyData.Length}");
                // Set only on success, and only while the synced user is still the current one, so a
                // failed run, or a player switch during it, fetches the bag again next time.
                if (_user == LoginManager.CurrentUserData)
                    _bagWasPulled = true;
                EndSync();
            }, error => { AppLog.LogError("Sync bag was failed with error: " + error); EndSync(); }, dirtyData);
        }
        else
            EndSync();
    }

    private static void EndSync()
    {
        // The request flag is read under the same lock that writes it, so a request made just
        // before the flag clears still causes a rerun; the rerun starts after the lock is
        // released.
        lock (SyncGate)
        {
            _isSyncInProgress = false;
            if (!_isSyncRequested)
                return;
        }
        StartSyncEquipment();
    }

    #region Synchronize Bag And Clubs

    private static void SyncUserBag(Action onFinish, Action<string> onError, IList<DataEntry> dirtyData = null)
    {
        // onFinish is reached after a push reply, a local update or no change; onError is reached
        // for a failed fetch and, through PushLocalBag, for a failed push.
        EquipmentApi.GetBag(bag =>
        {
            // The online bag time is the newest club LastModified, or GetDateTimeFromEposh(0) when
            // the server bag has no clubs.
            var onlineUpdatedTimeList = bag.clubs.Select(c => c.LastModified()).ToList();
            var onlineBagUpdatedTime = onlineUpdatedTimeList.Count <= 0
                ? TimeUtilities.GetDateTimeFromEposh(0)
                : onlineUpdatedTimeList.Max();

            var userBags = DatabaseManager.GetUserBags(_user.Id);
            // Without a stored bag a new entry with a fresh id is used; its BagId is always taken
            // from the server, and its user is the one being synced.
            var localBag = userBags.Count <= 0 ? DataEntry.GetInstance<UserBag>(DatabaseManager.GetAvailableId<UserBag>()) : userBags[0];
            localBag.BagId = bag.id;
            localBag.User = _user;


            var localClubs = DatabaseManager.GetUserClubs(_user.Id);
            // The local time is the newest LastModified among every stored club and the bag
            // itself.
            var localUpdatedTimeList = localClubs.Select(c => c.LastModified).ToList();
            localUpdatedTimeList.Add(localBag.LastModified);
            var localBagUpdatedTime = localUpdatedTimeList.Count <= 0
                ? TimeUtilities.GetDateTimeFromEposh(0)
                : localUpdatedTimeList.Max();
            // Dirty data forces a push even when the server is newer: local 10:00, online 10:05
            // and one dirty club still push. Equal times with no dirty data do nothing.
            if (localBagUpdatedTime > onlineBagUpdatedTime || (dirtyData != null && dirtyData.Count > 0))
            {
                //Need to Update Server database
                AppLog.Log(
                    $"SelviZo360 SynchronizationManager: BAG SYNC: Pushing local bag. Local modified time: {localBagUpdatedTime:G}, online modified time: {onlineBagUpdatedTime:G}");
                PushLocalBag(bag, localBag, localClubs, onFinish, onError);
            }
            else if (onlineBagUpdatedTime > localBagUpdatedTime)
            {
                // Need to Update Local Database
                AppLog.Log(
                    $"SelviZo360 SynchronizationManager: BAG SYNC: Updating local bag. Local modified time: {localBagUpdatedTime:G}, online modified time: {onlineBagUpdatedTime:G}");
                // The online time becomes the local bag's LastModified.
                UpdateLocalBag(bag, localBag, onlineBagUpdatedTime);
                onFinish?.Invoke();
            }
            else
            {
                //Nothing to Sync
                onFinish?.Invoke();
            }
        }, error =>
        {
            AppLog.LogError($"SelviZo360 SynchronizationManager: Error during equipment sync process: {error}");
            onError?.Invoke(error);
        });
    }

    #endregion

    #region BagSync

    /// <summary>
    /// Merges online clubs into the local bag and the list of loose local clubs, marks every entry
    /// as push-started, sends the bag, then stores server times and ids on the matching clean
    /// clubs.
    /// </summary>
    private static void PushLocalBag(OldApiBagModel onlineBag, UserBag localBag, List<UserClub> localUserClubs, Action onFinish,
        Action<string> onError)
    {
        var clubsInBag = localBag.Clubs.Select(c => c.Club).ToList();
        var localClubsNotInBag = localUserClubs.Where(c => !clubsInBag.Contains(c)).ToList();
        // Slots 1 to 14 count as in the bag, and slot 0 or above 14 as out of it; a club with a
        // null slot is in neither list and is ignored.
        var onlineClubsInBag = onlineBag.clubs.Where(c => c.slot != null && c.slot > 0 && c.slot <= 14).ToList();
        var onlineClubsNotInBag = onlineBag.clubs.Where(c =>
            (c.slot != null && c.slot > 14) || (c.slot == 0 && c.slot != null)).ToList();

        // localBag.Clubs is changed in place, and localClubsNotInBag grows or shrinks as clubs
        // move between a slot and the loose list.
        var mergedLocalClubsInBag = MergeClubsInBag(localBag.Clubs, onlineClubsInBag, ref localClubsNotInBag);
        localBag.Clubs = mergedLocalClubsInBag;

        MergeClubsNotInBag(ref localClubsNotInBag, onlineClubsNotInBag,
            mergedLocalClubsInBag.Select(c => c.Club).ToList());

        // IsDirty is cleared before the request, so an edit made while the request is in flight
        // sets it again, and that club is skipped when the reply is stored.
        MarkPushStarted(localBag);
        localUserClubs.ForEach(c => { MarkPushStarted(c); });

        EquipmentApi.UpdateBag(localBag, localClubsNotInBag, bagModel =>
        {
            var clubsUpdatedTime = new List<DateTime>();
            foreach (var club in bagModel.clubs)
            {
                // Server clubs are matched to local ones by type, brand and model; unmatched ones
                // are skipped, and so are ones changed since the push started (dirty again), so
                // that the next sync pushes their newer time.
                var storedClub = DatabaseManager.GetUserClub(localBag.User.Id, club.type,
                    club.alt_brand, club.alt_model);

                if (storedClub == null || storedClub.IsDirty)
                {
                    continue;
                }

                var lastModified = club.LastModified();
                storedClub.LastModified = lastModified;
                storedClub.ServerId = club.id;
                clubsUpdatedTime.Add(lastModified);
            }


            // The bag time becomes the newest server time among the matched clubs, or
            // GetDateTimeFromEposh(0) when none matched.
            localBag.LastModified = clubsUpdatedTime.Count <= 0
                ? TimeUtilities.GetDateTimeFromEposh(0)
                : clubsUpdatedTime.Max();
            MarkPushed(localBag);

            localUserClubs.ForEach(c => { MarkPushed(c); });
            onFinish?.Invoke();
        }, onError);
    }

    private static void UpdateLocalBag(OldApiBagModel onlineBag, UserBag localBag, DateTime lastModified)
    {
        // Rebuilds the local bag from the server, using the same slot ranges as PushLocalBag.
        var clubsInBag = onlineBag.clubs.Where(c => c.slot != null && c.slot > 0 && c.slot <= 14);
        var clubsNotInBag = onlineBag.clubs.Where(c =>
            (c.slot != null && c.slot > 14) || (c.slot == 0 && c.slot != null));

        // Every local club of the user is marked deleted first; only clubs the server still lists
        // are revived by GetUserClubFor.
        DatabaseManager.MarkUserClubsAsDeleted(_user.Id);
        var userClubsNotInBag = new List<UserClub>();
        clubsNotInBag.ForEach(c =>
        {
            var userClub = GetUserClubFor(_user.Id, c);
            if (userClub != null)
            {
                userClubsNotInBag.Add(userClub);
            }
        });

        localBag.BagName = onlineBag.name;
        var userClubsInBag =
            clubsInBag.Select(c => new UserClubInBag {Club = GetUserClubFor(_user.Id, c), cellNum = c.slot.Value})
                .ToList();
        // Drops entries for which GetUserClubFor returned null, meaning an unknown type or a local
        // deletion newer than the server change.
        userClubsInBag = userClubsInBag.Where(c => c != null && c.Club != null).ToList();
        localBag.Clubs = userClubsInBag;
        localBag.User = _user;
        localBag.LastModified = lastModified;

        // Pulled entries are saved as clean and synchronized, so they are not pushed back on the
        // next run.
        userClubsNotInBag.ForEach(c => { MarkPulled(c, true); });
        localBag.Clubs.ForEach(c => { MarkPulled(c.Club, true); });

        MarkPulled(localBag, true);
    }

    /// <summary>
    /// Finds or creates the local club for an online one, overwrites its fields from the server and
    /// saves it. It returns null for an unknown type id, or when the local copy was deleted after
    /// the server change; in that case the deletion is kept and marked pulled.
    /// </summary>
    private static UserClub GetUserClubFor(int userId, OldApiClubModel clubModel)
    {
        var localClub = DatabaseManager.GetUserClub(userId, clubModel.type, clubModel.alt_brand,
            clubModel.alt_model);
        var clubInfo = Club.GetClubInfoById(clubModel.type);

        if (clubInfo.Equals(Club.UndefinedClubInfo))
        {
            return null;
        }

        if (localClub != null)
        {
            // Example: a local deletion at 10:05 and a server edit at 10:00 return null, while a
            // server edit at 10:10 revives the club.
            if (localClub.IsDeleted && clubModel.LastModified() < localClub.LastModified)
            {
                MarkPulled(localClub, true);
                return null;
            }
        }
        else
        {
            // A new club gets the next free id from the database.
            localClub = DataEntry.GetInstance<UserClub>(DatabaseManager.GetAvailableId<UserClub>());
        }

        localClub.ClubName = clubInfo.ClubName;
        localClub.ClubType = clubInfo.ClubType;
        localClub.ClubTypeId = clubInfo.ClubId;
        localClub.Brand = clubModel.alt_brand;
        localClub.Model = clubModel.alt_model;
        localClub.LastModified = clubModel.LastModified();
        localClub.ServerId = clubModel.id;
        localClub.User = _user;

        localClub.IsDeleted = false;
        localClub.IsDirty = false;

        DatabaseManager.InsertOrUpdate(localClub);

        return localClub;
    }

    /// <summary>
    /// Walks each online in-bag club against the local bag, letting a strictly newer server change
    /// win a slot, and sends clubs pushed out of a slot to the loose list. It returns the newly
    /// created clubs followed by what remains of the local bag list.
    /// </summary>
    private static List<UserClubInBag> MergeClubsInBag(List<UserClubInBag> localClubsInBag,
        List<OldApiClubModel> onlineClubsInBag, ref List<UserClub> localClubsNotInBag)
    {
        var mergedLocalClubsInBag = new List<UserClubInBag>();
        foreach (var onlineClub in onlineClubsInBag)
        {
            // The caller kept only slots 1 to 14, so the slot has a value here.
            var onlineClubSlot = onlineClub.slot ?? 0;
            var localClubInSameSlot = localClubsInBag.FirstOrDefault(c => c.cellNum == onlineClubSlot);
            var localClubWithSameType = FindLocal(localClubsInBag, c => c.Club, onlineClub);
            var localClubNotInBag = FindLocal(localClubsNotInBag, c => c, onlineClub);

            // The same club in the same slot with equal fields needs no change.
            if (localClubWithSameType != null && onlineClubSlot == localClubWithSameType.cellNum &&
                localClubWithSameType.Club.EqualsTo(onlineClub))
            {
                continue;
            }

            // Same slot, with the server time differing by IsEqualUpToSeconds and later: brand,
            // model, type id and time are copied from the server.
            if (localClubWithSameType != null && onlineClubSlot == localClubWithSameType.cellNum &&
                !onlineClub.LastModified().IsEqualUpToSeconds(localClubWithSameType.Club.LastModified)
                && onlineClub.LastModified() > localClubWithSameType.Club.LastModified)
            {
                localClubWithSameType.Club.LastModified = onlineClub.LastModified();
                localClubWithSameType.Club.Brand = onlineClub.alt_brand;
                localClubWithSameType.Club.Model = onlineClub.alt_model;
                localClubWithSameType.Club.ClubTypeId = onlineClub.type;
                continue;
            }

            // The club moved on the server and the server copy is newer, so it moves to the online
            // slot and any local occupant of that slot goes loose. Example: local driver in 2, a
            // newer server driver in 5, and the local hybrid in 5 becomes loose.
            if (localClubWithSameType != null && onlineClubSlot != localClubWithSameType.cellNum &&
                !onlineClub.LastModified().IsEqualUpToSeconds(localClubWithSameType.Club.LastModified)
                && onlineClub.LastModified() > localClubWithSameType.Club.LastModified)
            {
                localClubWithSameType.cellNum = onlineClubSlot;
                localClubWithSameType.Club.LastModified = onlineClub.LastModified();
                localClubWithSameType.Club.Brand = onlineClub.alt_brand;
                localClubWithSameType.Club.Model = onlineClub.alt_model;
                localClubWithSameType.Club.ClubTypeId = onlineClub.type;

                if (localClubInSameSlot != null)
                {
                    localClubsNotInBag.Add(localClubInSameSlot.Club);
                    localClubsInBag.Remove(localClubInSameSlot);
                }

                continue;
            }

            // A club that matches one in the local bag but is not newer on the server falls
            // through every branch and keeps its local place. An online club unknown locally is
            // created here; it takes the slot only if it is newer than the current occupant, and
            // otherwise it goes to the loose list.
            if (localClubWithSameType == null && localClubNotInBag == null)
            {
                //No such club on phone, neither in bag, nor out of bag
                var localClub = GetUserClubFor(_user.Id, onlineClub);
                if (localClub == null)
                {
                    continue;
                }

                if (localClubInSameSlot != null)
                {
                    if (!onlineClub.LastModified().IsEqualUpToSeconds(localClubInSameSlot.Club.LastModified) &&
                        onlineClub.LastModified() > localClubInSameSlot.Club.LastModified)
                    {
                        localClubsNotInBag.Add(localClubInSameSlot.Club);
                        localClubsInBag.Remove(localClubInSameSlot);
                    }
                    else
                    {
                        localClubsNotInBag.Add(localClub);
                        continue;
                    }
                }

                mergedLocalClubsInBag.Add(new UserClubInBag
                {
                    Club = localClub,
                    cellNum = onlineClub.slot.Value
                });
                continue;
            }

            // The club is loose locally but slotted on the server and newer there, so it moves
            // into that slot and the current occupant goes loose.
            if (localClubWithSameType == null && localClubNotInBag != null &&
                !onlineClub.LastModified().IsEqualUpToSeconds(localClubNotInBag.LastModified) &&
                onlineClub.LastModified() > localClubNotInBag.LastModified)
            {
                if (localClubInSameSlot == null)
                {
                    localClubsNotInBag.Remove(localClubNotInBag);
                }
                else
                {
                    localClubsNotInBag.Remove(localClubNotInBag);
                    localClubsInBag.Remove(localClubInSameSlot);
                    localClubsNotInBag.Add(localClubInSameSlot.Club);
                }


                localClubsInBag.Add(new UserClubInBag
                {
                    Club = localClubNotInBag,
                    cellNum = onlineClubSlot
                });
            }
        }

        mergedLocalClubsInBag.AddRange(localClubsInBag);
        return mergedLocalClubsInBag;
    }

    /// <summary>
    /// Adds online loose clubs that exist nowhere locally to the loose list; online loose clubs
    /// that match a local club stay as the local side has them.
    /// </summary>
    private static void MergeClubsNotInBag(ref List<UserClub> localClubsNotInBag,
        List<OldApiClubModel> onlineClubsNotInBag, List<UserClub> localClubsInBag)
    {
        foreach (var onlineClub in onlineClubsNotInBag)
        {
            var localClub= FindLocal(localClubsNotInBag, c => c, onlineClub);
            var localClubInBag = FindLocal(localClubsInBag, c => c, onlineClub);
            
            if (localClub == null && localClubInBag == null)
            {
                //no such club on phone, neither in bag, nor out of bag
                var mergedClub = GetUserClubFor(_user.Id, onlineClub);
                if (mergedClub != null)
                    localClubsNotInBag.Add(GetUserClubFor(_user.Id, onlineClub));
            }
        }
    }

    /// <summary>
    /// The local copy of an online club: the one that holds its server id (an edited club keeps it),
    /// else one equal to it.
    /// </summary>
    private static T FindLocal<T>(List<T> localClubs, Func<T, UserClub> clubOf, OldApiClubModel onlineClub) where T : class
    {
        // clubOf lets the same search run over both bag entries and plain club lists.
        return localClubs.FirstOrDefault(c => clubOf(c).ServerId == onlineClub.id) ??
               localClubs.FirstOrDefault(c => clubOf(c).EqualsTo(onlineClub));
    }

    #endregion

    #region UtilityMethods

    /// <summary>
    /// Before the push, the cleared IsDirty and IsSynchronized flags are saved with Update; a
    /// failed write is only logged.
    /// </summary>
    private static void MarkPushStarted<T>(T entry) where T : DataEntry
    {
        entry.IsDirty = false;
        entry.IsSynchronized = false;
        try
        {
            DatabaseManager.Update(entry);
        }
        catch (Exception ex)
        {
            AppLog.LogError("EquipmentSyncManager: Exception during MarkPushStarted method");
            AppLog.LogException(ex);
        }
    }

    /// <summary>
    /// After the server reply the entry is saved as synchronized and on the server, with
    /// InsertOrUpdate; a failed write is only logged.
    /// </summary>
    private static void MarkPushed<T>(T entry) where T : DataEntry
    {
        entry.IsSynchronized = true;
        entry.IsOnServer = true;
        try
        {
            DatabaseManager.InsertOrUpdate(entry);
        }
        catch (Exception ex)
        {
            AppLog.LogError("EquipmentSyncManager: Exception during MarkPushed method");
            AppLog.LogException(ex);
        }
    }

    /// <summary>
    /// The flags are set in memory even when updateDatabase is false or the write fails.
    /// </summary>
    private static void MarkPulled<T>(T entry, bool updateDatabase) where T : DataEntry
    {
        entry.IsDirty = false;
        entry.IsSynchronized = true;
        entry.IsOnServer = true;
        entry.IsReadyToBeSynchronized = true;

        try
        {
            if (updateDatabase)
            {
                DatabaseManager.InsertOrUpdate(entry);
            }
        }
        catch (Exception ex)
        {
            AppLog.LogError("EquipmentSyncManager: Exception during MarkPulled method");
            AppLog.LogException(ex);
        }
    }
    #endregion
}
