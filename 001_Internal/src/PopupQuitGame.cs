/*
 * Asks the player to confirm quitting. It saves when shown, and if the quit is cancelled it
 * restores input and closes itself.
 */
using UnityEngine;

public class PopupQuitGame : PopupBase
{
    protected override UISource UISourceDismiss
    {
        get { return UISource.PopupQuitGameButtonDismiss; }
    }

    public void on_quit_game_click()
    {
        disable_input(this);
        // Input stays disabled while the quit runs, and on_quit_cancelled is the only path that
        // turns it back on.
        Main.quit(on_quit_cancelled);
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        Main.save(true, false);
    }

    #region Helpers

    private void on_quit_cancelled()
    {
        enable_input(this);
        dismiss(UISource.PopupQuitGameCancelled);
    }

    #endregion
}
