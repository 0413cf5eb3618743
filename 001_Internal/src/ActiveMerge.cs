/*
 * Captures one candy merge animation: the merge event's results, the source and target candy
 * widgets, their starting positions and scales, the target socket, a state and the elapsed time.
 * The constructor snapshots everything from the widgets' current transforms and moves the merge
 * into its first state.
 */
using UnityEngine;

public class ActiveMerge
{
  public Candy CandyNew;
  public int ComboLength;
  public bool IsNewLevelReached;
  public double LuckyEventCoefficient;
  public Vector3 PositionStartSource = Vector3.zero;
  public Vector3 PositionStartTarget = Vector3.zero;
  public Vector3 ScaleStartSource = Vector3.zero;
  public Vector3 ScaleStartTarget = Vector3.zero;
  public WidgetBoardSocket SocketTarget;
  public ActiveMergeState State = ActiveMergeState.Invalid;
  public float TimeElapsed;
  public WidgetCandy WidgetSource;
  public WidgetCandy WidgetTarget;

  public ActiveMerge(CandyMergeData event_data, WidgetCandy widget_candy_source, WidgetCandy widget_candy_target, WidgetBoardSocket widget_socket_target)
  {
    // If any widget or the socket is missing, the constructor stops here. State stays Invalid and
    // the positions and scales stay zero, so callers can spot an unusable merge by its State.
    if (widget_candy_source == null || widget_candy_target == null || widget_socket_target == null)
      return;
    this.CandyNew = event_data.CandyNew;
    this.ComboLength = event_data.ComboLength;
    this.IsNewLevelReached = event_data.IsNewLevelReached;
    this.LuckyEventCoefficient = event_data.LuckyEventCoefficient;
    this.PositionStartSource = widget_candy_source.transform.position;
    this.PositionStartTarget = widget_candy_target.transform.position;
    this.ScaleStartSource = widget_candy_source.transform.localScale;
    this.ScaleStartTarget = widget_candy_target.transform.localScale;
    this.SocketTarget = widget_socket_target;
    this.State = ActiveMergeState.Split;
    this.WidgetSource = widget_candy_source;
    this.WidgetTarget = widget_candy_target;
    // Both widgets are told the merge has begun, target first, only after their starting
    // transforms have been recorded above.
    widget_candy_target.begin_merge();
    widget_candy_source.begin_merge();
  }
}
