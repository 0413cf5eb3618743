using System.Collections.Generic;

/// <summary>
/// The transport under HttpCallRequest: it sends one request and, once IsDone, holds what came back.
/// WWWHttpCall is the one the game uses.
/// </summary>
public interface INativeHttpCall
{
    bool IsDone { get; }
    string Error { get; }
    long StatusCode { get; }
    byte[] Data { get; }
    Dictionary<string, string> ResponseHeaders { get; }

    /// <summary>
    /// Returns false when the request could not be sent at all.
    /// </summary>
    bool start(HttpCallRequest request);
}
