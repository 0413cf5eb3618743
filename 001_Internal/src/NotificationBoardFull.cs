/*
 * Fires when offline candy spawns would fill every empty board socket, and only once random candy
 * is unlocked and a socket is empty.
 */
using System;

public sealed class NotificationBoardFull : NotificationBase
{
    public NotificationBoardFull()
    {
    }

    public override bool IsSchedulable
    {
        get
        {
            return (CandyManager.IsRandomCandyUnlocked && BoardManager.has_empty_socket());
        }
    }

    public override string Ticker
    {
        get { return Localization.Get("NOTIFICATION_BOARD_FULL"); }
    }

    protected override DateTime DateToFireWithoutDelay
    {
        get
        {
            // Fill time is empty sockets times the spawn interval, so 4 sockets at 60 seconds each
            // gives 240 seconds from now.
            double seconds = BoardManager.get_num_empty_sockets() * ABVariables.CANDY_SPAWN_OFFLINE_INTERVAL.Value;
            if ((0.0 > seconds) || (MAX_SCHEDULE_TIME < seconds))
            {
                return DateTime.MinValue;
            }

            return Main.Date.AddSeconds(seconds).ToLocalTime();
        }
    }
}
