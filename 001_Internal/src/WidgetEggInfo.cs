/*
 * Shows the name, icon, rarity stars and incubation timer of either a live Egg or an
 * EggDefinition. Each populate overload sets one source and clears the other, and the widget hides
 * itself when neither is set. refresh writes the timer only for a live egg. The widget can also
 * hold a pooled 3D egg object that is attached, animated and returned separately from populate.
 */
using UnityEngine;

public class WidgetEggInfo : WidgetBase
{
    [SerializeField]
    private Transform m_attach_point_world_object;

    [SerializeField]
    private UILabel m_label_name;

    [SerializeField]
    private UILabel m_label_timer;

    [SerializeField]
    private RenderQueueTarget m_render_target;

    [SerializeField]
    private WidgetIcon2D m_widget_icon_2D;

    [SerializeField]
    private WidgetStarRarity m_widget_star_rarity;

    private WorldObjectEgg m_world_object_egg;

    public Egg Egg { get; private set; }

    public EggDefinition Definition { get; private set; }

    public RenderQueueTarget RenderTarget => m_render_target;

    public void populate(Egg egg)
    {
        // Stops any running timer coroutine so the previous egg's countdown stops writing into the
        // label.
        TimeHelper.stop_all_coroutines(this);
        Egg = egg;
        // Clearing Definition leaves Egg as the only source that refresh reads.
        Definition = null;
        if (egg == null)
        {
            NGUITools.SetActive(this, state: false);
            return;
        }
        NGUITools.SetActive(this, state: true);
        UIHelper.set_value(m_label_name, egg.DisplayName);
        // The icon and the stars are optional; prefabs without them still show the name and the
        // timer.
        if (m_widget_icon_2D != null)
        {
            m_widget_icon_2D.set_sprite(egg.SpriteName);
        }
        if (m_widget_star_rarity != null)
        {
            m_widget_star_rarity.populate(egg.RarityMin, egg.RarityMax);
        }
        refresh();
    }

    public void populate(EggDefinition definition)
    {
        TimeHelper.stop_all_coroutines(this);
        Egg = null;
        Definition = definition;
        if (definition == null)
        {
            NGUITools.SetActive(this, state: false);
            return;
        }
        NGUITools.SetActive(this, state: true);
        UIHelper.set_value(m_label_name, definition.DisplayName);
        if (m_widget_icon_2D != null)
        {
            m_widget_icon_2D.set_sprite(definition.SpriteName);
        }
        if (m_widget_star_rarity != null)
        {
            m_widget_star_rarity.populate(definition.RarityMin, definition.RarityMax);
        }
        refresh();
    }

    public void populate(RewardEgg reward)
    {
        // A null reward goes to populate(null), which hides the widget.
        populate((reward != null) ? reward.Definition : null);
    }

    public override void refresh()
    {
        base.refresh();
        // With neither an egg nor a definition, the widget hides and nothing else runs.
        if (this.Egg == null && Definition == null)
        {
            NGUITools.SetActive(this, state: false);
            return;
        }
        // Stops any existing countdown before one of the three timer modes is chosen.
        stop_timer(m_label_timer);
        if (this.Egg != null)
        {
            // Ready shows an empty timer, incubating shows a live countdown from SecondsRemaining,
            // and otherwise the full incubation duration is shown as a fixed value.
            if (this.Egg.IsReadyToHatch)
            {
                UIHelper.set_value(m_label_timer, string.Empty);
            }
            else if (this.Egg.IsIncubating)
            {
                start_timer(m_label_timer, this.Egg.SecondsRemaining);
            }
            else
            {
                UIHelper.set_timer(m_label_timer, this.Egg.SecondsIncubateDuration);
            }
        }
    }

    /// <summary>
    /// Requires m_world_object_egg to be set; it is activated and returned to its idle animation.
    /// </summary>
    public void refresh_world_object_egg()
    {
        NGUITools.SetActive(m_world_object_egg, state: true);
        m_world_object_egg.play_animation(AnimationType.Idle);
    }

    public void remove_world_object_egg()
    {
        if (m_world_object_egg != null)
        {
            // Returns the object to its pool, then the reference is dropped so it is not reused.
            m_world_object_egg.return_to_pool();
        }
        m_world_object_egg = null;
    }

    public void reset()
    {
        remove_world_object_egg();
        Egg = null;
        NGUITools.SetActive(this, state: false);
    }

    public void set_world_object_egg(WorldObjectEgg world_object)
    {
        m_world_object_egg = world_object;
        refresh_world_object_egg();
    }

    protected override double get_timer_seconds(UILabel label)
    {
        // Timer polling reads the live egg; with only a definition or nothing set it reports 0.
        return (this.Egg != null) ? this.Egg.SecondsRemaining : 0.0;
    }

    private void create_world_object_egg()
    {
        // Creates the world object only if none exists, attaches it under
        // m_attach_point_world_object and binds it to the current Egg.
        if (!(m_world_object_egg != null))
        {
            m_world_object_egg = ResourceManager.create<WorldObjectEgg>(UIPrefabReferences.get_resource_id<WorldObjectEgg>(), m_attach_point_world_object);
            m_world_object_egg.assign(this.Egg);
            NGUITools.SetActive(m_world_object_egg, state: true);
        }
    }
}
