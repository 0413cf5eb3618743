/*
 * Fourth step of the hybrid-egg chain: after step 02 is dismissed it highlights, on
 * ScreenEggHybrid, the selector for the first base animal of TutorialEggHybrid_00.Definition and
 * dismisses once that animal is selected.
 */
using UnityEngine;

public class TutorialEggHybrid_03 : TutorialInteractionHighlight
{
    #region Registration

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialEggHybrid_03>())
            return;

        on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    #endregion

    #region Protocols

    #region TutorialInteractionHighlight

    protected override void add_listeners()
    {
        base.add_listeners();
        WidgetAnimalSelect.on_widget_animal_select_change_event += on_widget_animal_select_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        WidgetAnimalSelect.on_widget_animal_select_change_event -= on_widget_animal_select_changed_listener;
    }

    /// <summary>
    /// Any missing link, whether the screen, Definition or selector widget, yields null instead of
    /// a transform.
    /// </summary>
    protected override Transform get_widget_transform()
    {
        var screen = ScreenManager.get<ScreenEggHybrid>();
        if (screen == null) return null;

        var definition = TutorialEggHybrid_00.Definition;
        if (definition == null) return null;

        var animal_type = definition.BaseTypes.first_enum(AnimalType.Invalid);
        var widget = screen.get_widget<WidgetAnimalSelect>(animal_type);
        if (widget == null) return null;

        // The selector's missing toggle is turned off as part of the lookup, before the widget is
        // handed back for highlighting.
        widget.toggle_missing(false);
        return widget.transform;
    }

    #endregion

    #endregion

    #region Events

    #region Widget Animal Select

    /// <summary>
    /// The change event fires for every selector, so dismissal needs both the matching animal type
    /// and the selected state; deselecting it or picking another animal leaves the step up.
    /// </summary>
    void on_widget_animal_select_changed_listener(WidgetAnimalSelect widget)
    {
        if (widget == null) return;

        var definition = TutorialEggHybrid_00.Definition;
        if (definition == null) return;

        // Computed the same way as in get_widget_transform, so the selector that is highlighted is
        // the one whose selection dismisses the step.
        var animal_type = definition.BaseTypes.first_enum(AnimalType.Invalid);
        if (widget.AnimalType == animal_type && widget.is_selected())
            dismiss(UISource.TutorialListener);
    }

    #endregion

    #region Tutorial Base

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Only step 02's dismissal shows this step.
        if (tutorial is TutorialEggHybrid_02)
            unsubscribe_and_show();
    }

    #endregion
    #endregion

    #region Methods

    static void unsubscribe_and_show()
    {
        // The listener is removed before show so the step is shown only once.
        on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        TutorialManager.show<TutorialEggHybrid_03>();
    }

    #endregion
}
