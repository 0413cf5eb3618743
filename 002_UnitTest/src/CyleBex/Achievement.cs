using System;
using System.Linq;

using UnityEngine;

namespace CyleBex
{
    /// <summary>
    /// Achievement specialized with properties required to sync, store and access local and global progress.
    /// </summary>
    public class Achievement : AchievementBase
    {
        /// <summary>
        /// Invoked when the amount of progress of an Achievement is changed through a call
        /// in game code.
        /// </summary>
        public static Action<Achievement, float> on_achievement_updated_event;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CyleBex.Achievement"/> class.
        /// </summary>
        /// <param name="id">Identifier/name of the achievement to use when unlocking on adapter platform or for update with the AchievementsManager.</param>
        /// <param name="target_amount">Number of increments required to complete achievement.</param>
        /// <param name="initial_amount">Number of increments initially completed.</param>
        /// <param name="display_name">Human readable name of achievement for UI.</param>
        /// <param name="description">Human readable description of achievement for UI. Defaults to empty.</param>
        /// <param name="is_hidden">Flags whether or not this achievement is hidden.</param>
        /// <param name="has_claimed">Marks if this achievement has been rewarded to the player or not.</param>
        /// <param name="additional_data">Additional data to send to achievement platform.</param>
        public Achievement(string id,
                           float target_amount,
                           float initial_amount,
                           string display_name = "",
                           string description = "",
                           bool is_hidden = false,
                           bool has_claimed = false,
                           string additional_data = "")
        {
            this.DisplayName = display_name;
            this.Description = description;
            this.IsHidden = is_hidden;

            this.Identifier = id;
            this.CurrentAmount = initial_amount;
            this.TargetAmount = target_amount;

            this.HasClaimed = has_claimed;
            this.AdditionalData = additional_data;

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyleBex.Achievement"/> class.
        /// Data for new achievement is extracted from the achievement argument.
        /// </summary>
        public Achievement(AchievementBase achievement)
        {
            // Copies every field. The manager uses this to hand out snapshots that cannot change
            // stored progress.
            this.Identifier = achievement.Identifier;
            this.DisplayName = achievement.DisplayName;
            this.Description = achievement.Description;

            this.IsHidden = achievement.IsHidden;

            this.CurrentAmount = achievement.CurrentAmount;
            this.TargetAmount = achievement.TargetAmount;

            this.HasClaimed = achievement.HasClaimed;
            this.AdditionalData = achievement.AdditionalData;
        }

        #endregion

        /// <summary>
        /// Reveals a hidden achievement.
        /// </summary>
        public void reveal_achievement()
        {
            this.IsHidden = false;
        }

        /// <summary>
        /// Updates the data of achievement.
        /// </summary>
        /// <param name="new_amount">The amount to update the achievement to.</param>
        public void update_current_amount(float new_amount)
        {
            // Taken before clamping and can be negative when progress moves backward.
            float amount_to_add = new_amount - CurrentAmount;

            // Fires only while the achievement is still incomplete and reports the raw difference.
            // For example, current 8, target 10 and new 15 report +7, while the stored amount
            // becomes 10.
            if (CurrentAmount < TargetAmount && on_achievement_updated_event != null )
            {
                on_achievement_updated_event(this, amount_to_add);
            }

            // This path never stores more than the target, but it has no lower clamp.
            CurrentAmount = Math.Min(new_amount, TargetAmount);
        }

        /// <summary>
        /// Updates the achievement data with an achievement. Path for applying changes from adapters.
        /// </summary>
        /// <param name="achievement">Achievement with that contains updated information.</param>
        public void update_from_achievement(AchievementBase achievement)
        {
            // Computed before the fields are overwritten so the delta is measured from the old
            // amount.
            float amount_to_add = achievement.CurrentAmount - CurrentAmount;

            Identifier = achievement.Identifier;
            DisplayName = achievement.DisplayName;
            Description = achievement.Description;

            IsHidden = achievement.IsHidden;

            // Unlike update_current_amount, the incoming amount is taken as is, with no clamp to
            // the target.
            CurrentAmount = achievement.CurrentAmount;
            TargetAmount = achievement.TargetAmount;

            HasClaimed = achievement.HasClaimed;
            AdditionalData = achievement.AdditionalData;

            // Fires for any amount change, even on completed achievements, but not when only other
            // fields differ.
            if (amount_to_add != 0 && on_achievement_updated_event != null)
            {
                on_achievement_updated_event(this, amount_to_add);
            }
        }
    }
}
