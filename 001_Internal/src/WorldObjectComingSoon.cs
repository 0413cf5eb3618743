/*
 * A placeholder habitat object that, on each refresh, shows one of three labels. It shows coming
 * soon once the final habitat is unlocked, the hidden label when multiple habitats are unlocked,
 * and otherwise the locked text with the required player level.
 */
using UnityEngine;

public class WorldObjectComingSoon : WorldObjectHabitat
{
  [SerializeField]
  private UILabel m_label_coming_soon;
  [SerializeField]
  private UILabel m_label_habitat_locked;
  [SerializeField]
  private UILabel m_label_habitat_hidden;

  public override void refresh()
  {
    base.refresh();
    // All three labels are hidden first, so only the label of the chosen branch stays visible.
    NGUITools.SetActive(this.m_label_coming_soon, false);
    NGUITools.SetActive(this.m_label_habitat_hidden, false);
    NGUITools.SetActive(this.m_label_habitat_locked, false);
    if (LineageManager.is_final_habitat_unlocked())
      NGUITools.SetActive(this.m_label_coming_soon, true);
    else if (HabitatManager.IsMultiHabitatUnlocked)
    {
      NGUITools.SetActive(this.m_label_habitat_hidden, true);
    }
    else
    {
      NGUITools.SetActive(this.m_label_habitat_locked, true);
      UIHelper.set_loc(this.m_label_habitat_locked, "PHRASE_LEVEL_LOCKED", (double) HabitatManager.PlayerLevelRequirement);
    }
  }
}
