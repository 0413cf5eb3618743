/*
 * Fills a fixed set of animal info widgets and hybrid info widgets from a list of definitions,
 * index by index. It then repositions the grid and hides the whole row when no widget ended up
 * active. The single-definition and exclusions-only overloads wrap their arguments and forward
 * them to the full overload.
 */
using UnityEngine;

public class WidgetAnimalRow : WidgetBase
{
    [HideInInspector][SerializeField] private UIGrid m_grid = null;
    [HideInInspector][SerializeField] private WidgetAnimalInfo[] m_widgets_animal_info = null;
    [HideInInspector][SerializeField] private WidgetAnimalHybridInfo[] m_widgets_animal_hybrid_info = null;

    public void populate(AnimalDefinition definition, bool is_fancy = false)
    {
        populate(new AnimalDefinition[] { definition }, new bool[] { is_fancy }, null);
    }

    public void populate(System.Collections.Generic.IList<AnimalDefinition> definitions, System.Collections.Generic.IList<AnimalType> exclusions = null)
    {
        populate(definitions, null, exclusions);
    }

    public void populate(System.Collections.Generic.IList<AnimalDefinition> definitions, System.Collections.Generic.IList<bool> is_fancy = null, System.Collections.Generic.IList<AnimalType> hybrid_exclusions = null)
    {
        // Assume widgets in the same array they are referred to as in the definitions list
        for(int i = 0; i < m_widgets_animal_info.Length; ++i)
        {
            // value_or_default is also applied to lists that the other overloads pass as null.
            // Where it yields a null definition, the info widget hides itself.
            m_widgets_animal_info[i].populate(definitions.value_or_default(i), is_fancy.value_or_default(i));
        }

        for(int i = 0; i < m_widgets_animal_hybrid_info.Length; ++i)
        {
            m_widgets_animal_hybrid_info[i].populate(definitions.value_or_default(i), is_fancy.value_or_default(i), hybrid_exclusions.value_or_default(i));
        }

        if(m_grid != null)
        {
            m_grid.Reposition();
        }

        // Checked after repositioning; if no child is active, the row itself is hidden.
        bool is_any_active = m_widgets_animal_info.is_any_active(false) || m_widgets_animal_hybrid_info.is_any_active(false);
        NGUITools.SetActive(this, is_any_active);
    }
}
