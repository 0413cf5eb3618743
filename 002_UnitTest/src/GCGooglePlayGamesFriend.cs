using UnityEngine.SocialPlatforms;

/// <summary>
/// A Google Play Games player, the signed-in user or one of their friends, built from the
/// platform's user profile.
/// </summary>
public class GCGooglePlayGamesFriend
{
    public GCGooglePlayGamesFriend(IUserProfile user, string display_name)
    {
        load_user(user, display_name);
    }

    public string Id { get; protected set; }

    public string UserName { get; protected set; }

    /// <summary>
    /// An empty display_name keeps the profile's own user name. A null user leaves the object
    /// untouched.
    /// </summary>
    public void load_user(IUserProfile user, string display_name)
    {
        if (user == null)
        {
            return;
        }

        Id = user.id;
        UserName = string.IsNullOrEmpty(display_name) ? user.userName : display_name;
    }
}
