/*
 * Second step of the hybrid-egg chain: when TutorialEggHybrid_00 is dismissed it unhooks its
 * static dismiss listener and shows, filling three info widgets with the two base animals and the
 * hybrid taken from TutorialEggHybrid_00.Definition.
 */
using UnityEngine;

public class TutorialEggHybrid_01 : TutorialBase
{
    #region Inspector

#pragma warning disable 0649

    [SerializeField]
    WidgetAnimalInfo m_widget_animal_a;

    [SerializeField]
    WidgetAnimalInfo m_widget_animal_b;

    [SerializeField]
    WidgetAnimalInfo m_widget_animal_hybrid;

#pragma warning restore 0649

    #endregion
    #region Registration

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialEggHybrid_01>())
            return;

        on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    #endregion

    #region Protocols

    #region TutorialBase

    protected override void on_show_start()
    {
        base.on_show_start();
        // Definition is assigned when step 00 shows, so null here means that step did not run its
        // show; the step then dismisses instead of filling widgets.
        var definition = TutorialEggHybrid_00.Definition;
        if (definition == null)
            dismiss(UISource.NullReference);
        else
        {
            // first_enum and last_enum pick the first and last base type, with AnimalType.Invalid
            // as the fallback value.
            m_widget_animal_a.populate(definition.BaseTypes.first_enum(AnimalType.Invalid), false);
            m_widget_animal_b.populate(definition.BaseTypes.last_enum(AnimalType.Invalid), false);
            m_widget_animal_hybrid.populate(definition, false);
        }
    }

    #endregion
    #endregion

    #region Events

    #region TutorialBase

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Only the dismissal of step 00 advances the chain; other tutorials' dismissals are
        // ignored and the listener stays attached.
        if (tutorial is TutorialEggHybrid_00)
            unsubscribe_and_show();
    }

    #endregion
    #endregion

    #region Methods

    static void unsubscribe_and_show()
    {
        on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        TutorialManager.show<TutorialEggHybrid_01>();
    }

    #endregion
}
