/*
 * Transition overlay that shows a title, then dismisses itself one tenth after any screen other
 * than the map is shown. A show call with a single argument is ignored.
 */
using UnityEngine;

public class ScreenTransition : UIBase
{
    [SerializeField] private UILabel m_label_title;

    public override void show(params object[] args)
    {
        if (args.Length > 1)
            invoke_show(args.get<string>(), args);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    private void invoke_show(string title, params object[] args)
    {
        // Stops a pending dismissal left over from an earlier show.
        TimeHelper.stop_all_coroutines(this);
        UIHelper.set_value(m_label_title, title);
        base.show(args);
    }

    private void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenMap)
            return;
        
        wait_to_dismiss(TimeHelper.ONE_TENTH, UISource.ScreenTransition);
    }
}
