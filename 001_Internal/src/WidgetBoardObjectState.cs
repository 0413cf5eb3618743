/// <summary>
/// Lists board object states; Invalid is -1, so default(WidgetBoardObjectState) is BoxOpening.
/// </summary>
public enum WidgetBoardObjectState {
  Invalid = -1,
  BoxOpening,
  BoxSpawning,
  Dragging,
  ReturnToSocket,
  Resting,
  Swapping,
  CandyMerging,
}
