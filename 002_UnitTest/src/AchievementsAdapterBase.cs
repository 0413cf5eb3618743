using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Adapter base for achievement adapters
/// </summary>
public abstract class AchievementsAdapterBase : ScriptableObject, IAchievementsAdapter
{
    #region Abstract/Virtual Properties
    /// <summary>
    /// Gets the name of the adapter.
    /// </summary>
    public virtual string AdapterName { get { return String.Empty; } }
    #endregion

    #region Abstract/Virtual Methods
    /// <summary>
    /// Initializes the adapter.
    /// Establishes tracking setup requirements the adapter requires.
    /// </summary>
    public abstract void init();

    /// <summary>
    /// Adapter callback for achievement updates.
    /// </summary>
    /// <param name="id">Identifier of the achievement.</param>
    public abstract void update_achievement_progress(string id, float target_amount, float new_amount, bool send_immediate);

    /// <summary>
    /// Sets an acheivement to a completed state. Depending on the implementation
    /// and the achievements stores available, this might also unlock achievements.
    /// </summary>
    /// <param name="id"></param>
    public abstract void complete_achievement(string id, float target_amount, bool send_immediate);

    /// <summary>
    /// Event invoked when the called receiving adapter pulls updated achievement data.
    /// </summary>
    public abstract event Action<List<AchievementBase>> OnAchievementProgressReceivedEvent;

    /// <summary>
    /// Data post called on receiving adapter will send updates not yet sent to Achievement stores.
    /// </summary>
    public abstract void post_data();

    /// <summary>
    /// Refresh the achievements info kept in local memory with the most recent achievements
    /// information from the achievement store the adapter is connected to.
    /// </summary>
    public abstract void refresh_data();

    /// <summary>
    /// Request to show achievements UI from the adapters.
    /// </summary>
    public abstract void show_achievements();
    #endregion
}
