/*
 * Holds one Facebook user's profile, picture state and per-user app-request counters, built from
 * dictionaries of parsed JSON. load_user, which the constructor calls, resets the collections and
 * fills the ids, names, picture URL and the map of secondary ids. load_user_data later fills the
 * last-played time, the invited friends and four request tallies. The picture starts as
 * GCFacebookManager's DefaultUserImage, and PictureLoaded stays false until a different texture is
 * assigned through Picture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GCFacebookFriend
{
    public event System.Action<Texture2D> on_picture_updated_event;
    public event System.Action<string> on_picture_load_failed_event;

    public const string DEFAULT_USER_NAME = "Unknown User";

    protected const string ID_KEY = "id";
    protected const string APP_KEY = "app";
    protected const string UID_KEY = "uid";
    protected const string FULL_NAME_KEY = "name";
    protected const string FIRST_NAME_KEY = "first_name";
    protected const string LAST_NAME_KEY = "last_name";
    protected const string PIC_KEY = "pic";
    protected const string PIC_SQUARE_KEY = "pic_square";


    protected const string PICTURE_KEY = "picture";
    protected const string URL_KEY = "url";
    protected const string DEFAULT_IMAGE_KEY = "is_silhouette";
    protected const string DATA_KEY = "data";

    protected const string BUSINESS_IDS_KEY = "ids_for_business";
    /// <summary>
    /// Key under which parse_app_request_total keeps the sum of all counts in each tally.
    /// </summary>
    protected const string APP_REQUEST_TALLY_KEY = "data";

    private Texture2D m_picture;


    public GCFacebookFriend(Dictionary<string, object> user)
    {
        load_user(user);
    }

    #region Properties

    public string Id { get; protected set; }

    public Dictionary<string, string> SecondaryIds { get; protected set; }

    public string FullName { get; protected set; }

    public string FirstName { get; protected set; }

    public string LastName { get; protected set; }

    public string PictureURL { get; protected set; }

    public bool HasDefaultPicture { get; protected set; }

    public DateTime LastPlayedTime { get; protected set; }

    public List<string> FriendsInvited { get; protected set; }

    public Dictionary<string, int> TotalAppRequestsSent { get; protected set; }

    public Dictionary<string, int> RecentAppRequestsSent { get; protected set; }

    public Dictionary<string, int> TotalAppRequestsAccepted { get; protected set; }

    public Dictionary<string, int> RecentAppRequestsAccepted { get; protected set; }

    public WWW Loader { get; set; }

    public Texture2D Picture
    {
        set
        {
            m_picture = value;
            if (on_picture_updated_event != null)
            {
                on_picture_updated_event(m_picture);
            }
        }
        get { return m_picture; }
    }

    /// <summary>
    /// True only once Picture holds a texture other than DefaultUserImage. load_user puts it back
    /// to false.
    /// </summary>
    public bool PictureLoaded
    {
        get { return m_picture != GCFacebookManager.Instance.DefaultUserImage; }
    }

    #endregion // Properties

    /// <summary>
    /// A null user returns at once and keeps all earlier values, so a constructor given null leaves
    /// every property unset.
    /// </summary>
    public void load_user(Dictionary<string, object> user)
    {
        if (user == null)
        {
            return;
        }

        SecondaryIds = new Dictionary<string, string>();

        LastPlayedTime = default(DateTime);
        FriendsInvited = new List<string>();
        TotalAppRequestsSent = new Dictionary<string, int>();
        RecentAppRequestsSent = new Dictionary<string, int>();
        TotalAppRequestsAccepted = new Dictionary<string, int>();
        RecentAppRequestsAccepted = new Dictionary<string, int>();

        object obj;
        if (user.TryGetValue(ID_KEY, out obj))
        {
            Id = obj as string;
        }
        // When both id and uid are present, uid wins because it is read second.
        if (user.TryGetValue(UID_KEY, out obj))
        {
            Id = obj as string;
        }

        // A missing key gives DEFAULT_USER_NAME, but a key that is present with a non-string value
        // gives null.
        if (user.TryGetValue(FULL_NAME_KEY, out obj))
        {
            FullName = obj as string;
        }
        else
        {
            FullName = DEFAULT_USER_NAME;
        }

        if (user.TryGetValue(FIRST_NAME_KEY, out obj))
        {
            FirstName = obj as string;
        }
        else
        {
            FirstName = DEFAULT_USER_NAME;
        }

        if (user.TryGetValue(LAST_NAME_KEY, out obj))
        {
            LastName = obj as string;
        }
        else
        {
            LastName = DEFAULT_USER_NAME;
        }

        // Later keys override earlier ones: pic, then pic_square, then picture. picture may be a
        // plain string or a dictionary whose data entry holds url and is_silhouette. A key present
        // with a non-string value resets url to null.
        string url = string.Empty;

        if (user.TryGetValue(PIC_KEY, out obj))
        {
            url = obj as string;
        }

        if (user.TryGetValue(PIC_SQUARE_KEY, out obj))
        {
            url = obj as string;
        }

        if (user.TryGetValue(PICTURE_KEY, out obj))
        {
            var dict = obj as Dictionary<String, object>;

            if (dict == null)
            {
                url = obj as string;
            }
            else if (dict != null && dict.TryGetValue(DATA_KEY, out obj))
            {
                dict = obj as Dictionary<string, object>;

                if (dict != null)
                {
                    if (dict.TryGetValue(URL_KEY, out obj))
                    {
                        url = obj as string;
                    }

                    if (dict.TryGetValue(DEFAULT_IMAGE_KEY, out obj))
                    {
                        // is_silhouette must hold a bool, because this cast does not convert other
                        // types.
                        HasDefaultPicture = (bool) obj;
                    }
                }
            }
        }

        // PictureURL is set only from a non-empty url, so a reload with no picture data keeps the
        // previous URL.
        if (!string.IsNullOrEmpty(url))
        {
            PictureURL = url;
        }

        // Assigned to the field rather than through Picture, so on_picture_updated_event does not
        // fire here.
        m_picture = GCFacebookManager.Instance.DefaultUserImage;


        // Maps each app-scoped id to the user id listed with it, skipping the entry that matches
        // Id. For Id "A" with entries {id A, app {id 1}} and {id B, app {id 2}}, SecondaryIds
        // becomes {"2": "B"}. An app id repeated across entries makes Add throw.
        if (user.TryGetValue(BUSINESS_IDS_KEY, out obj))
        {
            Dictionary<string, object> business_data = obj as Dictionary<string, object>;

            if (business_data == null ||
                !business_data.TryGetValue(DATA_KEY, out obj))
            {
                return;
            }

            List<object> data_list = obj as List<object>;

            if (data_list == null)
            {
                return;
            }

            // Elements are cast to dictionaries. Null elements pass the cast and are skipped by
            // the check below.
            foreach (Dictionary<string, object> second_user in data_list)
            {
                if (second_user == null)
                {
                    continue;
                }

                if (!second_user.TryGetValue(ID_KEY, out obj))
                {
                    continue;
                }

                string main_id = obj.ToString();

                if (Id == main_id)
                {
                    continue;
                }

                if (!second_user.TryGetValue(APP_KEY, out obj))
                {
                    continue;
                }

                Dictionary<string, object> app_data = obj as Dictionary<string, object>;

                if (app_data == null ||
                    !app_data.TryGetValue(ID_KEY, out obj))
                {
                    continue;
                }

                string app_id = obj.ToString();

                SecondaryIds.Add(app_id, main_id);
            }
        }
    }

    public void load_user_data(Dictionary<string, object> user_data)
    {
        // The stored value is whole seconds since the Unix epoch in UTC, so 86400 gives one day
        // after it. A value that does not convert to int falls back to default(DateTime).
        if (user_data.ContainsKey(GCCloudDataHandler.UserDataTypes.LastPlayedTime.ToString()))
        {
            try
            {
                int last_played_seconds = Convert.ToInt32(user_data[GCCloudDataHandler.UserDataTypes.LastPlayedTime
                    .ToString()]);
                LastPlayedTime =
                    new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) +
                    TimeSpan.FromSeconds(last_played_seconds);
            }
            catch
            {
                LastPlayedTime = default(DateTime);
            }
        }
        else
        {
            LastPlayedTime = default(DateTime);
        }

        FriendsInvited = new List<string>();
        if (user_data.ContainsKey(GCCloudDataHandler.UserDataTypes.FriendsInvited.ToString()))
        {
            var invited_list = user_data[GCCloudDataHandler.UserDataTypes.FriendsInvited.ToString()] as List<object>;

            if (invited_list != null)
            {
                // Duplicate ids in the stored list are kept once, in first-seen order.
                foreach (string friend_id in invited_list)
                {
                    if (!FriendsInvited.Contains(friend_id))
                    {
                        FriendsInvited.Add(friend_id);
                    }
                }
            }
        }

        // These four keys are read with the indexer, so user_data must contain each of them. A
        // value that is not a dictionary gives a tally holding only a zero total.
        TotalAppRequestsAccepted = parse_app_request_total(
            user_data[GCCloudDataHandler.UserDataTypes.TotalAppRequestsAccepted.ToString()] as
                Dictionary<string, object>);

        TotalAppRequestsSent = parse_app_request_total(
            user_data[GCCloudDataHandler.UserDataTypes.TotalAppRequestsSent.ToString()] as
                Dictionary<string, object>);

        RecentAppRequestsAccepted = parse_app_request_total(
            user_data[GCCloudDataHandler.UserDataTypes.RecentAppRequestsAccepted.ToString()] as
                Dictionary<string, object>);

        RecentAppRequestsSent = parse_app_request_total(
            user_data[GCCloudDataHandler.UserDataTypes.RecentAppRequestsSent.ToString()] as
                Dictionary<string, object>);
    }

    /// <summary>
    /// Copies each count and adds it to the running total under APP_REQUEST_TALLY_KEY. A value that
    /// fails conversion counts as 0. {"x": 2, "y": "3"} gives x 2, y 3 and a total of 5.
    /// </summary>
    private Dictionary<string, int> parse_app_request_total(Dictionary<string, object> request_data)
    {
        var totals = new Dictionary<string, int>();

        totals[APP_REQUEST_TALLY_KEY] = 0;

        if (request_data == null)
        {
            return totals;
        }

        foreach (var kvp in request_data)
        {
            int amount;
            try
            {
                amount = Convert.ToInt32(kvp.Value);
            }
            catch
            {
                amount = 0;
            }

            totals[kvp.Key] = amount;
            totals[APP_REQUEST_TALLY_KEY] += amount;
        }

        return totals;
    }

    /// <summary>
    /// Only forwards the reason to listeners and changes no state.
    /// </summary>
    public void fail_picture_load(string reason)
    {
        if (on_picture_load_failed_event != null)
        {
            on_picture_load_failed_event(reason);
        }
    }

    /// <summary>
    /// Loader and Picture are printed through their own ToString.
    /// </summary>
    public override string ToString()
    {
        return string.Format(
            "[GCFacebookFriend: Id={0}, FullName={1}, FirstName={2}, LastName={3}, PictureURL={4}, HasDefaultPicture={5}, Loader={6}, Picture={7}]",
            Id,
            FullName,
            FirstName,
            LastName,
            PictureURL,
            HasDefaultPicture,
            Loader,
            Picture);
    }
}
