/*
 * Wraps the bag and club endpoints of a web service. Each public method builds a parameter
 * dictionary with the session token and device fields, sends it, and passes either the server
 * message to onError or a parsed bag to onFinish. Every reply goes through ParseBagResponse, which
 * turns the JSON bag into OldApiBagModel and OldApiClubModel objects. These model classes also
 * compare clubs and derive modification times. Add, delete and update read the bag from the
 * reply's "data" field, while GetBag parses the reply body itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public static class EquipmentApi
{
    /// <summary>
    /// Adds the club at the given bag slot, with yardage fixed at "0", and returns the bag as the
    /// server reports it afterwards.
    /// </summary>
    public static void AddClub(UserClub club, int bagId, int bagSlot, Action<OldApiBagModel> onFinish, Action<string> onError)
    {
        var request = ServerRequest.AddClubToBag;
        var reqParams = new Dictionary<string, string>()
        {
            {"session", LoginManager.TokenSelviZo360},
            {"dev", "YOUR_DEVICE_KEY"},
            {"device", "dalvirel"},
            {"bagId", bagId.ToString()},
            {"type", club.ClubType},
            {"yardage", "0"},
            {"slot", bagSlot.ToString()},
            {"brand", club.Brand},
            {"model", club.Model},
        };

        WebService.CallWebService(request, reqParams, response =>
        {
            if (response.Success == false)
            {
                onError?.Invoke(response.Message);
                return;
            }

            var updatedBag = ParseBagResponse(response.Data.GetField("data"));
            onFinish?.Invoke(updatedBag);
        });
    }
    
    /// <summary>
    /// The server is given only the bag id and club type; brand and model are not sent.
    /// </summary>
    public static void DeleteClub(UserClub club, int bagId,  Action<OldApiBagModel> onFinish, Action<string> onError)
    {
        var request = ServerRequest.DeleteClubFromBag;
        var reqParams = new Dictionary<string, string>()
        {
            {"session", LoginManager.TokenSelviZo360},
            {"dev", "YOUR_DEVICE_KEY"},
            {"device", "dalvirel"},
            {"bagId", bagId.ToString()},
            {"type", club.ClubType},
        };

        WebService.CallWebService(request, reqParams, response =>
        {
            if (response.Success == false)
            {
                onError?.Invoke(response.Message);
                return;
            }

            var updatedBag = ParseBagResponse(response.Data.GetField("data"));
            onFinish?.Invoke(updatedBag);
        });
    }

    /// <summary>
    /// Passing -1 makes the private overload leave bagId out of the request.
    /// </summary>
    public static void GetBag(Action<OldApiBagModel> onFinish, Action<string> onError)
    {
        GetBag(-1, onFinish, onError);
    }
    
    private static void GetBag(int bagId, Action<OldApiBagModel> onFinish, Action<string> onError)
    {
        var reqParams = new Dictionary<string, string>()
        {
            {"session", LoginManager.TokenSelviZo360},
            {"dev", "YOUR_DEVICE_KEY"},
            {"device", "dalvirel"}
        };

        // Only positive ids are sent; 0 and negative values produce a request without bagId.
        if (bagId > 0)
        {
            reqParams.Add("bagId", bagId.ToString());
        }
        
        WebService.CallWebService(ServerRequest.GetBag, reqParams, response =>
        {
            if (response.Success == false)
            {
                onError?.Invoke(response.Message);
                return;
            }

            var bag = ParseBagResponse(response.Data);
            onFinish?.Invoke(bag);
        });
    }

    /// <summary>
    /// Sends the whole bag as JSON. Clubs already in the bag keep their cellNum as slot, and each
    /// extra club in userClubs is appended with the next slot from 15 upward.
    /// </summary>
    public static void UpdateBag(UserBag bag, List<UserClub> userClubs, Action<OldApiBagModel> onFinish, Action<string> onError)
    {
        var request = ServerRequest.UpdateBag;
        // For example, two extra clubs get slots 15 and 16; cell is not checked against slots
        // already used in bag.Clubs.
        int cell = 15;
        var apiClubs = bag.Clubs.Select(c => new OldApiClubModel()
        {
            id = c.Club.ServerId,
            type = c.Club.ClubInfo.ClubId,
            range = 0,
            slot = c.cellNum,
            alt_brand = c.Club.Brand,
            alt_model = c.Club.Model,
            last_modified = TimeUtilities.GetEposhTimeFor(c.Club.LastModified)
        }).ToList();
        foreach (var uc in userClubs)
        {
            apiClubs.Add(new OldApiClubModel()
            {
                id = uc.ServerId,
                type = uc.ClubInfo.ClubId,
                range = 0,
                slot = cell++,
                alt_brand = uc.Brand,
                alt_model = uc.Model,
                last_modified = TimeUtilities.GetEposhTimeFor(uc.LastModified)
            });
        }
        // The bag is always sent as default and active.
        var apiBag = new OldApiBagModel()
        {
            id = bag.BagId,
            name = bag.BagName,
            is_default = 1,
            active = 1,
            clubs = apiClubs
        };

        var bagJson = JsonConvert.SerializeObject(apiBag);

        var reqParams = new Dictionary<string, string>()
        {
            {"session", LoginManager.TokenSelviZo360},
            {"dev", "YOUR_DEVICE_KEY"},
            {"device", "dalvirel"},
            {"data", bagJson}
        };

        WebService.CallWebService(request, reqParams, response =>
        {
            if (response.Success == false)
            {
                onError?.Invoke(response.Message);
                return;
            }

            var bagData = response.Data.GetField("data");
            var updatedBag = ParseBagResponse(bagData);
            onFinish?.Invoke(updatedBag);
        });
    }

    /// <summary>
    /// Reads the clubs object by the keys "0", "1", "2" and so on, and stops at the first missing
    /// index, so a gap ends the list.
    /// </summary>
    private static OldApiBagModel ParseBagResponse(JSONObject bagJson)
    {
        var id = bagJson.GetField("id").intgr;
        var name = bagJson.GetField("name").str;
        var clubsJson = bagJson.GetField("clubs");
        var clubs = new List<OldApiClubModel>();
        for (int i = 0; clubsJson.HasField(i.ToString()); i++)
        {
            var data = clubsJson.GetField(i.ToString());
            var clubId = data.GetField("id").intgr;
            var rfid = data.GetField("rfid").str;
            // Backslashes are removed from the type string before it is stored.
            var type = data.GetField("type").str.Replace("\\", string.Empty);
            var range = data.GetField("range").intgr;
            var altBrand = data.GetField("alt_brand").str;
            var altModel = data.GetField("alt_model").str;
            // Only slot and last_modified use null-conditional access, so only these two may be
            // absent, and they come out null when they are.
            var slot = data.GetField("slot")?.intgr;
            var lastModified = data.GetField("last_modified")?.intgr;

            var clubName = Club.GetClubNameFromID(type);
            var clubInfo = Club.GetClubInfoByName(clubName);
            
            clubs.Add(new OldApiClubModel()
            {
                id = clubId,
                rfid = rfid,
                type = type,
                alt_brand = altBrand,
                alt_model = altModel,
                slot = slot,
                range = range,
                last_modified = lastModified,
            });
        }

        // active and is_default are set to 1 whatever the reply contains.
        return new OldApiBagModel()
        {
            name = name,
            id = id,
            active = 1,
            is_default = 1,
            clubs = clubs
        };
    }
}

[Serializable]
public class OldApiBagModel
{
    public int id { get; set; }
    public string name { get; set; }
    public int is_default { get; set; }
    public int active { get; set; }
    public List<OldApiClubModel> clubs { get; set; }

    /// <summary>
    /// Returns the latest club modification time, or the epoch-0 time when there are no clubs; a
    /// club without last_modified counts as epoch 0.
    /// </summary>
    public DateTime LastModified()
    {
        var lastModified = TimeUtilities.GetDateTimeFromEposh(0);
        if (clubs == null || clubs.Count == 0)
            return lastModified;

        foreach (var c in clubs)
        {
            var t = c.LastModified();
            if (t > lastModified)
                lastModified = t;
        }

        return lastModified;
    }
}

[Serializable]
public class OldApiClubModel
{
    public string type { get; set; }
    public int range { get; set; }
    public int id { get; set; }
    public string rfid { get; set; }
    public int? slot { get; set; }
    public string alt_brand { get; set; }
    public string alt_model { get; set; }
    public int? last_modified { get; set; }

    /// <summary>
    /// Type must match exactly, while brand and model ignore case; alt_brand and alt_model must be
    /// non-null on both objects, or ToUpper throws.
    /// </summary>
    public bool EqualsTo(OldApiClubModel other)
    {
        return type == other.type &&
               alt_brand.ToUpper() == other.alt_brand.ToUpper() &&
               alt_model.ToUpper() == other.alt_model.ToUpper();
    }

    /// <summary>
    /// Applies the same rule against a UserClub's catalogue club id, brand and model, and needs the
    /// same non-null values.
    /// </summary>
    public bool EqualsTo(UserClub userClub)
    {
        return type == userClub.ClubInfo.ClubId &&
               alt_brand.ToUpper() == userClub.Brand.ToUpper() &&
               alt_model.ToUpper() == userClub.Model.ToUpper();
    }

    /// <summary>
    /// A stored timestamp is converted and moved back four hours; with no timestamp, the epoch-0
    /// time is returned unshifted.
    /// </summary>
    public DateTime LastModified()
    {
        var lastModified = TimeUtilities.GetDateTimeFromEposh(0);
        if (last_modified != null)
            lastModified = TimeUtilities.GetDateTimeFromEposh(last_modified.Value) - new TimeSpan(4, 0, 0);
        return lastModified;
    }
}
