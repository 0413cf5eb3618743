/*
 * Tracks eggs reported ready to hatch and offers a toast that scrolls the map to one of their
 * habitats. The ready-to-hatch event adds eggs. An egg is removed when it hatches or when it is
 * tapped on a habitat info widget or a map socket widget. Outside its running wait, the toast is
 * relevant while at least one tracked egg lies outside the habitat the map currently shows.
 */
using System.Collections.Generic;

public class ToastEggReadyToHatch : ToastBase
{
   #region Constants

   private const string SAVE_KEY_TIME_DISMISSED = "ToastEggReadyToHatch::TimeDismissed";

   #endregion

   #region Variables

   /// <summary>
   /// Tracked eggs in arrival order; the capacity of 3 only presizes the list.
   /// </summary>
   List<Egg> m_eggs = new List<Egg>(3);

   #endregion

   #region Properties

   protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

   #endregion

   #region Implementation

   public override void on_click()
   {
      base.on_click();

      // Takes the egg from the end of the list, the most recently added one; a null result ends
      // the click without scrolling.
      Egg egg = m_eggs.pop(-1);
      if (egg == null)
      {
         return;
      }

      ScreenMap map = ScreenManager.get<ScreenMap>();
      if (map == null)
      {
         return;
      }

      map.scroll_to_habitat(egg.HabitatType, null);
   }

   public override bool is_relevant()
   {
      // Never stop countdown first.
      if (m_remaining_wait > 0)
      {
         return true;
      }

      if (ZooHelper.is_null_empty(m_eggs))
      {
         return false;
      }

      ScreenMap map = ScreenManager.get<ScreenMap>();
      if (map == null)
      {
         return false;
      }

      HabitatType habitat_type = map.HabitatTypeVisible;
      for (int i = 0; i < m_eggs.Count; ++i)
      {
         // One egg outside the visible habitat is enough: with eggs in habitats A and B and A
         // visible this returns true, but with both eggs in A the loop finishes and returns false.
         if (m_eggs[i].HabitatType != habitat_type)
         {
            return true;
         }
      }

      return false;
   }

   protected override void add_listeners()
   {
      base.add_listeners();

      Egg.on_egg_hatched_event += on_egg_hatched_listener;
      EggManager.on_egg_ready_to_hatch_event += on_egg_ready_to_hatch_listener;
      WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event += on_widget_map_habitat_info_click_listener;
      WidgetMapSocketEgg.on_widget_map_socket_egg_click_event += on_widget_map_socket_egg_click_listener;
   }

   protected override void remove_listeners()
   {
      base.remove_listeners();

      Egg.on_egg_hatched_event -= on_egg_hatched_listener;
      EggManager.on_egg_ready_to_hatch_event -= on_egg_ready_to_hatch_listener;
      WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event -= on_widget_map_habitat_info_click_listener;
      WidgetMapSocketEgg.on_widget_map_socket_egg_click_event -= on_widget_map_socket_egg_click_listener;
   }

   private void remove_egg(Egg egg)
   {
      if (egg == null)
      {
         return;
      }

      m_eggs.Remove(egg);
   }

   private void on_egg_hatched_listener(Egg egg, Animal animal)
   {
      remove_egg(egg);
   }

   private void on_egg_ready_to_hatch_listener(Egg egg)
   {
      if (egg != null)
      {
         // Nothing stops the same egg being added twice, and remove_egg removes only one
         // occurrence at a time.
         m_eggs.Add(egg);
      }
   }

   private void on_widget_map_habitat_info_click_listener(Egg egg)
   {
      remove_egg(egg);
   }

   private void on_widget_map_socket_egg_click_listener(WidgetMapSocketEgg widget)
   {
      Egg egg = widget != null ? widget.Egg : null;
      remove_egg(egg);
   }

   #endregion
}
