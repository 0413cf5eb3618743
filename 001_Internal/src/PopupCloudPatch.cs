/*
 * Shows the result of a cloud patch: a message, animal widgets and currency delta widgets, all
 * filled from CloudPatchHandler. Claiming disables input and calls CloudPatchHandler.load. It then
 * plays each currency widget's flyoffs with staggered delays, waits for the longest one and
 * dismisses. The currency widgets are collected in Awake, before any show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupCloudPatch : PopupBase
{
    #region Display
        protected override UISource UISourceDismiss { get { return UISource.PopupCloudPatchButtonDismiss; } }
    #endregion

    #region Static
        public static bool show_if_pending(UISource source)
        {
            // Animals alone never trigger the popup; a null or empty currency list returns false
            // without showing.
            if (CloudPatchHandler.CurrencyDelta == null || CloudPatchHandler.CurrencyDelta.Count == 0)
            {
                return false;
            }

            PopupManager.show<PopupCloudPatch>(source);
            return true;
        }
    #endregion

    #region Events
        public void on_claim_click()
        {
            // The handle is kept in m_coroutine_claim and cleared both when the claim finishes and
            // when all coroutines are stopped.
            TimeHelper.start_coroutine(this, claim_coroutine(UISource.PopupCloudPatchButtonClaim), ref m_coroutine_claim);
        }

        public override void on_stop_all_coroutines()
        {
            base.on_stop_all_coroutines();
            m_coroutine_claim = null;
        }

        protected override void on_show_start()
        {
            base.on_show_start();
            
            UIHelper.set_value(m_label_message, CloudPatchHandler.MessageToUser);
            
            Dictionary<AnimalType, int> animal_types            = CloudPatchHandler.AnimalTypes;
            List       <CurrencyDelta > currency_delta_list     = CloudPatchHandler.CurrencyDelta;

            NGUITools.SetActive(m_display_animal    , animal_types.Count > 0);

            int index = 0;
            foreach (KeyValuePair<AnimalType, int> kvp in animal_types)
            {
                AnimalType      animal_type     = kvp.Key;
                // index advances for every entry, so the nth animal type goes to the nth widget; a
                // null widget is simply skipped.
                WidgetAnimalInfo widget_animal  = m_widgets_animal_info.value_or_default(index++);
                if (widget_animal != null)
                {
                    widget_animal.populate(animal_type, false);
                }
            }

            index = 0;
            // Loops over the widgets, not the deltas, so every widget is populated even when there
            // are fewer deltas; deltas beyond the widget count are not shown.
            for (; index < m_widgets_currency_delta.Length; index++)
            {
                CurrencyDelta currency_delta = currency_delta_list.value_or_default(index);
                m_widgets_currency_delta[index].populate(currency_delta, false);
            }

            m_grid.Reposition();
        }

        private IEnumerator claim_coroutine(UISource source)
        {
            disable_input(this);
            CloudPatchHandler.load();

            float delay = 0.0f;
            float delay_step = 0.25f;
            float total_duration = 0.0f;
            // Only widgets that return a positive duration push the next start back by 0.25 s. For
            // example, durations 1.0, 0 and 1.2 start at delays 0, 0.25 and 0.25, and the wait is
            // the largest returned duration, 1.2.
            for (int index = 0; index < m_widgets_currency_delta.Length; ++index)
            {
                float duration = m_widgets_currency_delta[index].show_flyoffs(delay);
                if (duration > 0.0f)
                {
                    delay += delay_step;
                }
                total_duration = Mathf.Max(duration, total_duration);
            }

            yield return TimeHelper.get_yield(total_duration);

            dismiss(source);
            m_coroutine_claim = null;
        }
    #endregion

    #region Initialization
        protected override void Awake()
        {
            base.Awake();
            // Filled once here; on_show_start and claim_coroutine index this array and assume it
            // is set.
            m_widgets_currency_delta = GameHelper.get_sorted_component_list<WidgetCurrencyDelta>(this);
        }
    #endregion

    #region Fields
        [HideInInspector] [SerializeField] private WidgetAnimalInfo[] m_widgets_animal_info;
        [HideInInspector] [SerializeField] private WidgetCurrencyDelta[] m_widgets_currency_delta;

        [SerializeField] private GameObject m_display_animal;
        [SerializeField] private UIGrid m_grid;
        [SerializeField] private UILabel m_label_message;
        private Coroutine m_coroutine_claim = null;
    #endregion
}
