/*
 * Lists product candy definitions in a scrollable screen and handles the free candy video offer.
 * on_watch_video_click checks queue and board space, opens the offer into a static pending slot,
 * and only then hands off to the base video flow. on_incent_complete completes that stored offer
 * and clears it. The list is refreshed whenever the offer's conditions change, an offer fails to
 * begin or an offer completes.
 */
using UnityEngine;

public class ScreenProductCandy : ScreenScrollable
{
    #region Constants
    public const int NUM_COLUMNS = 1;
    #endregion

    #region Properties
    /// <summary>
    /// False when no ScreenProductCandy instance is found; otherwise the screen's own IsIdle value.
    /// </summary>
    public static bool IsProductCandyIdle
    {
        get
        {
            var screen = ScreenManager.get<ScreenProductCandy>();

            if (screen == null)
            {
                return false;
            }

            return screen.IsIdle;
        }
    }
    #endregion

    #region Serialized
    [SerializeField] private UIButton m_button_dismiss = null;
    #endregion

    #region Static
    /// <summary>
    /// Static, so the offer opened in on_watch_video_click is still held when on_incent_complete
    /// runs. It is set to null after completion.
    /// </summary>
    private static VideoOfferFreeCandy s_pending_video_offer_free_candy = null;
    #endregion

    #region ScreenScrollable
    public override void on_watch_video_click()
    {
        var can_queue = ProductManager.is_queueing_available<ProductCandy>();

        // When candy can be queued, the only block is a full queue. When it cannot be queued, an
        // empty board socket is required instead.
        if (can_queue && QueueManager.IsMaxed)
        {
            show_flyoff_text(Localization.Get("ERROR_CANDY_QUEUE_MAX"), UIButton.current);
            return;
        }

        if (!can_queue && !BoardManager.has_empty_socket())
        {
            show_flyoff_text(Localization.Get("ERROR_MERGE_BOARD_FULL"), UIButton.current);
            return;
        }
        // If the offer cannot begin, the list is refreshed and the base video flow is not started.
        if (!IncentivizeManager.begin_video_offer_free_candy(out s_pending_video_offer_free_candy))
        {
            refresh_scrollable_base(false);
            return;
        }
        base.on_watch_video_click();
    }

    public override bool on_incent_complete(int points = 0)
    {
        // The result of completing the stored offer is returned after the slot is cleared and the
        // list refreshed.
        var result = IncentivizeManager.complete(s_pending_video_offer_free_candy, points);
        s_pending_video_offer_free_candy = null;
        refresh_scrollable_base(false);
        return result;
    }

    #endregion ScreenScrollable

    #region Protected Methods
    protected override UISource UISourceDismiss
    {
        get { return UISource.ScreenProductCandyButtonDismiss; }
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        IncentivizeManager.on_video_free_candy_conditions_changed_event += on_video_free_candy_conditions_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        IncentivizeManager.on_video_free_candy_conditions_changed_event -= on_video_free_candy_conditions_changed_listener;
    }
    #endregion

    #region ScreenBase
    public Transform TransformDismiss
    {
        get { return m_button_dismiss.transform; }
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        refresh_scrollable_base(true);

        // Snaps to the highest level of product candy unlocked.

        var active_definition = CandyManager.get_definition(Mathf.Max(1, CandyManager.get_max_level_unlocked() - 1));
        // The level used is one below the highest unlocked and never below 1. With level 5
        // unlocked, definition 4 is used; with level 1 or 0, definition 1 is used.
        m_scrollable_base.snap_to_data(active_definition);
    }
    #endregion

    #region Private Methods
    protected override ISortable[] build_data()
    {
        var defs = CandyManager.get_definitions_product_candy();
        return defs;
    }
    #endregion

    #region Popups (via Popup Manager)
    private void on_video_free_candy_conditions_changed_listener()
    {
        refresh_scrollable_base(false);
    }
       
    #endregion
}
