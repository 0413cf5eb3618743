/// <summary>
/// Lists video event kinds; FortuneWheel is 0, so default(VideoEventType) is FortuneWheel, not
/// Invalid.
/// </summary>
public enum VideoEventType {
    Invalid = -1,
    FortuneWheel
}
