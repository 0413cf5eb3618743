/*
 * Base for flyoff choreographies that adds an inspector-set depth. A running flyoff is skipped as
 * soon as any screen is shown or the flyoff manager raises its skip event. It returns to its pool
 * once the base choreography accepts the finish.
 */
using UnityEngine;

/*
===============================================================================
FlyoffBase : Choreography
===============================================================================
*/
public abstract class FlyoffBase : Choreography
{
  #region Protected Serialized Inspector Fields

  [SerializeField]
  private FlyoffDepth m_depth;

  #endregion Protected Serialized Fields
  #region Properties

  public FlyoffDepth Depth
  {
    get { return m_depth; }
  }

  #endregion Properties
  #region Event Handlers

  private void on_flyoff_skip_listener()
  {
    this.skip();
  }

  private void on_screen_show_listener(ScreenBase screen)
  {
    this.skip();
  }

  #endregion Event Handlers
  #region Accessors

  public override void play(Options options)
  {
    base.play(options);
  }

  #endregion Accessors
  #region Mutators

  /// <summary>
  /// Both static events are subscribed here and released in remove_listeners; a static event keeps
  /// every subscribed instance reachable, so the two lists must stay matched.
  /// </summary>
  protected override void add_listeners()
  {
    base.add_listeners();

    ScreenBase.on_screen_show_event += on_screen_show_listener;
    FlyoffManager.on_flyoff_skip_event += on_flyoff_skip_listener;
  }

  protected override void remove_listeners()
  {
    base.remove_listeners();

    ScreenBase.on_screen_show_event -= on_screen_show_listener;
    FlyoffManager.on_flyoff_skip_event -= on_flyoff_skip_listener;
  }

  /// <summary>
  /// When the base refuses to finish, this returns false before pooling, so the flyoff is pooled
  /// only after a finish the base accepted.
  /// </summary>
  protected override bool on_finished()
  {
    if (!base.on_finished())
      return false;

    return_to_pool(false);

    return true;
  }

  #endregion Mutators
}
