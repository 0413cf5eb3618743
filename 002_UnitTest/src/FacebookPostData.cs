using System;

/// <summary>
/// Content for a social share post. Name, caption and description must be non-empty. Both links may
/// be null.
/// </summary>
public class FacebookPostData
{
    public FacebookPostData(string name, string caption, string description, Uri url = null, Uri image_url = null)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentException("FacebookPostData invalid value", "name");
        }

        if (string.IsNullOrEmpty(caption))
        {
            throw new ArgumentException("FacebookPostData invalid value", "caption");
        }

        if (string.IsNullOrEmpty(description))
        {
            throw new ArgumentException("FacebookPostData invalid value", "description");
        }

        PostName = name;
        PostCaption = caption;
        PostDescription = description;
        PostURL = url;
        PostPictureURL = image_url;
    }

    #region Properties

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public string PostName { get; private set; }

    /// <summary>
    /// Gets the caption.
    /// </summary>
    /// <value>The caption.</value>
    public string PostCaption { get; private set; }

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <value>The description.</value>
    public string PostDescription { get; private set; }

    /// <summary>
    /// Gets the url.
    /// </summary>
    /// <value>The url.</value>
    public Uri PostURL { get; private set; }

    /// <summary>
    /// Gets the picture URL.
    /// </summary>
    /// <value>The picture URL.</value>
    public Uri PostPictureURL { get; private set; }

    #endregion // Properties

    /// <summary>
    /// Null links print as empty text.
    /// </summary>
    public override string ToString()
    {
        return
            "Name: " + PostName +
            "\nCaption: " + PostCaption +
            "\nDescription: " + PostDescription +
            "\nPost Link: " + PostURL +
            "\nPicture Link: " + PostPictureURL + "\n";
    }
}
