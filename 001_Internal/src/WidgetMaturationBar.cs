/*
 * Progress bar tied to one animal, showing its profit and how far it is toward maturing. populate
 * binds the animal and draws it. refresh switches between two modes: in constant-profit mode the
 * bar stays full with a scrolling texture and a per-second label; in maturing mode a coroutine
 * writes the countdown label and Update fills the bar each frame. refresh_palette colours the
 * parts from the serialized palette that matches the animal's PaletteType. Static Animal events
 * for level, profit and maturation changes trigger refresh only when they concern the bound
 * animal.
 */
using System.Collections;
using UnityEngine;

public class WidgetMaturationBar : WidgetBase
{
    /// <summary>
    /// The countdown is shown only when the larger of maturation time and time left exceeds this
    /// many seconds; with 0.8 and 0.5 it stays hidden.
    /// </summary>
    private const float             DISPLAY_TIMER_THRESHOLD     = 1.0f;

    [SerializeField] private UISprite               m_background            = null;
    [SerializeField] private UISprite               m_background_stroke     = null;
    [SerializeField] private GameObject[]           m_displays_timer        = null;
    [SerializeField] private UILabel                m_label_profit          = null;
    [SerializeField] private UILabel                m_label_timer           = null;
    [SerializeField] private UISprite               m_progress_bar_profit   = null;
    [SerializeField] private UITexture              m_progress_bar_constant = null;
    [SerializeField] private UITexture              m_progress_bar_glow     = null;
    [SerializeField] private float                  m_constant_scroll_speed = 0.0f;
    [SerializeField] private Palette[]              m_palettes              = null;
    private Animal                                  m_animal                = null;
    private Coroutine                               m_coroutine_timer       = null;
    /// <summary>
    /// Set by populate and set_visible; it hides only the profit and constant bars, while the
    /// labels keep updating.
    /// </summary>
    private bool                                    m_is_bar_visible        = false;

    /// <summary>
    /// True when the widget is active and its world y lies between -1 and 1 inclusive; Update skips
    /// all work otherwise.
    /// </summary>
    public bool     IsOnScreen { get { return base.gameObject.activeInHierarchy && base.transform.position.y >= -1.0f && base.transform.position.y <= 1.0f; } }

    /// <summary>
    /// Clears the stored handle alongside the base's coroutine stop, so the handle no longer refers
    /// to the stopped timer.
    /// </summary>
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        m_coroutine_timer       = null;
    }

    public void populate(Animal animal)
    {
        m_animal                = animal;

        // A null animal hides the whole widget, and refresh does the same later on.
        if (m_animal == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }
        // Visibility is reset to shown on each populate before drawing, so a set_visible(false)
        // made for an earlier animal does not carry over.
        m_is_bar_visible = true;
                this.refresh();
        this.refresh_palette();
    }

    public override void refresh()
    {
        base.refresh();
        
        if (m_animal == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }
        
        NGUITools.SetActive(this,                   true);
        NGUITools.SetActive(m_progress_bar_profit,  m_is_bar_visible);

        if (m_animal.IsConstant)
        {
            NGUITools.SetActive(m_displays_timer,               false);
            NGUITools.SetActive(m_progress_bar_constant,        m_is_bar_visible);
            // Constant-profit animals show a full bar, and Update does not drive the fill in this
            // mode.
            m_progress_bar_profit.fillAmount    = 1.0f;
            UIHelper.set_loc(m_label_profit,        "LABEL_PROFIT_PER_SECOND", StringHelper.build_string(m_animal.CurrencyType, m_animal.ProfitPerSecond, 0, 2));

            // The countdown coroutine is stopped here because constant animals have no maturation
            // timer.
            TimeHelper.stop_coroutine<WidgetMaturationBar>(this, ref m_coroutine_timer);
        }
        else
        {
            NGUITools.SetActive(m_progress_bar_constant,        false);
            NGUITools.SetActive(m_displays_timer,               System.Math.Max(m_animal.Maturation, m_animal.SecondsUntilMature) > DISPLAY_TIMER_THRESHOLD);
            UIHelper.set_value(m_label_profit,      m_animal.CurrencyType, m_animal.Profit, 0, 2);
            
            TimeHelper.start_coroutine<WidgetMaturationBar>(this, this.timer_coroutine(), ref m_coroutine_timer);
        }
    }
    
    public void set_visible(bool visible)
    {
        m_is_bar_visible = visible;
        this.refresh();
    }

    private void refresh_palette()
    {
        if (m_animal == null || m_palettes.Length == 0)
        {
            return;
        }
        
        Palette         palette      = null;
        
        // If several palettes share the animal's type, the last one in the array wins.
        for (int i = 0, count = m_palettes.Length; i < count; i++)
        {
            if (m_palettes[i].PaletteType == m_animal.PaletteType)
            {
                palette             = m_palettes[i];
            }
        }
        
        // When no palette matches, the current colours are left as they are.
        if (palette == null)
        {
            return;
        }
        
        if (m_background != null)
        {
            m_background.color          = palette.Background;
        }
        
        if (m_background_stroke != null)
        {
            m_background_stroke.color   = palette.BackgroundStroke;
        }
        
        if (m_background_stroke != null)
        {
            m_background_stroke.color   = palette.BackgroundStroke;
        }
        
        if (m_label_profit != null)
        {
            // The label colour follows IsConstant at the moment this runs; refresh alone does not
            // recolour it.
            m_label_profit.color        = m_animal.IsConstant ? palette.LabelProfitConstant : palette.LabelProfit;
        }

        if (m_progress_bar_profit != null)
        {
            m_progress_bar_profit.color     = palette.ProgressBar;
        }
        
        if (m_progress_bar_constant != null)
        {
            m_progress_bar_constant.color   = palette.ProgressBarConstant;
        }
        
        if (m_progress_bar_glow != null)
        {
            m_progress_bar_glow.color       = palette.ProgressBarGlow;
        }
    }

    private IEnumerator timer_coroutine()
    {
        // Writes the label from SecondsUntilMature on every WAIT_FOR_TIMER interval until the
        // label is gone, then clears its own handle.
        while (m_label_timer != null)
        {
            UIHelper.set_timer(m_label_timer, m_animal.SecondsUntilMature);

            yield return UIManager.WAIT_FOR_TIMER;
        }
        
        m_coroutine_timer               = null;
    }

    private void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data)
    {
        if (animal_level_data.Animal == m_animal)
        {
            this.refresh();
            this.refresh_palette();
        }
    }
    
    private void on_animal_profit_changed_listener(Animal animal)
    {
        if (animal == m_animal)
        {
            this.refresh();
        }
    }
    
    private void on_animal_maturation_changed_listener(Animal animal)
    {
        if (animal == m_animal)
        {
            this.refresh();
        }
    }
    
    private void Update()
    {
        if (m_animal == null || !this.IsOnScreen)
        {
            return;
        }
        
        if (!m_animal.IsConstant)
        {
            // The fill grows as time left falls: with Maturation 10 and 4 seconds left the fill is
            // 1 - 0.4 = 0.6.
            m_progress_bar_profit.fillAmount    = 1.0f - (float)(m_animal.SecondsUntilMature / m_animal.Maturation);
        }
        else if (Mathf.Abs(m_constant_scroll_speed) > 0.0f)
        {
            // The constant texture scrolls horizontally at m_constant_scroll_speed UV units per
            // second; a speed of zero leaves it still.
            Rect            rect                = m_progress_bar_constant.uvRect;
            rect.x                              += m_constant_scroll_speed * Time.deltaTime;
            
            // Shifting by one whole unit keeps the offset near the 0 to 1 range; e.g. 1.03 becomes
            // 0.03 and -0.02 becomes 0.98.
            if (rect.x < 0.0f)
            {
                ++rect.x;
            }
            else if (rect.x > 1.0f)
            {
                --rect.x;
            }
            
            m_progress_bar_constant.uvRect      = rect;
        }
    }
    
    protected override void OnEnable()
    {
        // The palette is reapplied on every enable, so the colours match the bound animal after
        // the widget is reactivated.
        base.OnEnable();
        
        this.refresh_palette();
    }

    protected override void Awake()
    {
        base.Awake();

        // Subscriptions are made once in Awake, so the listeners also run while the widget is
        // inactive; each listener filters by animal identity.
        Animal.on_animal_level_changed_event    += this.on_animal_level_changed_listener;
        Animal.on_animal_profit_changed_event   += this.on_animal_profit_changed_listener;
        Animal.on_animal_maturation_changed_event   += this.on_animal_maturation_changed_listener;
    }

    /// <summary>
    /// One colour set per PaletteType, edited in the inspector; the colours default to white and
    /// the type to Invalid.
    /// </summary>
    [System.Serializable]
    private class Palette
    {
        [SerializeField] private PaletteType        m_palette_type              = PaletteType.Invalid;
        [SerializeField] private Color  m_background            = Color.white;
        [SerializeField] private Color  m_background_stroke     = Color.white;
        [SerializeField] private Color  m_label_profit          = Color.white;
        [SerializeField] private Color  m_label_profit_constant = Color.white;
        [SerializeField] private Color  m_progress_bar          = Color.white;
        [SerializeField] private Color  m_progress_bar_constant = Color.white;
        [SerializeField] private Color  m_progress_bar_glow     = Color.white;

        public PaletteType  PaletteType                { get { return m_palette_type; } }
        public Color        Background                  { get { return m_background; } }
        public Color        BackgroundStroke            { get { return m_background_stroke; } }
        public Color        LabelProfit                 { get { return m_label_profit; } }
        public Color        LabelProfitConstant         { get { return m_label_profit_constant; } }
        public Color        ProgressBar                 { get { return m_progress_bar; } }
        public Color        ProgressBarConstant         { get { return m_progress_bar_constant; } }
        public Color        ProgressBarGlow             { get { return m_progress_bar_glow; } }
    }
}
