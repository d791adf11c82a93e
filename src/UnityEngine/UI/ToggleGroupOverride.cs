using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's ToggleGroup for ToggleBase: at most one registered toggle is on. Every change the group
    /// makes to a toggle goes through SetToggle, which subclasses can replace.
    /// </summary>
    public class ToggleGroupOverride : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff = false;

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        protected List<ToggleBase> m_Toggles = new List<ToggleBase>();

        /// <summary>
        /// Turns off every registered toggle except the given one.
        /// </summary>
        public void NotifyToggleOn(ToggleBase toggle)
        {
            for (int i = 0; i < m_Toggles.Count; i++)
            {
                if (m_Toggles[i] != toggle)
                    SetToggle(i, false);
            }
        }

        public void RegisterToggle(ToggleBase toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(ToggleBase toggle)
        {
            m_Toggles.Remove(toggle);
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Any(t => t.isOn);
        }

        public IEnumerable<ToggleBase> ActiveToggles()
        {
            return m_Toggles.Where(t => t.isOn);
        }

        /// <summary>
        /// Switching off is allowed for the duration, so the last toggle on goes off too.
        /// </summary>
        public void SetAllTogglesOff()
        {
            bool oldAllowSwitchOff = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            for (int i = 0; i < m_Toggles.Count; i++)
                SetToggle(i, false);
            m_AllowSwitchOff = oldAllowSwitchOff;
        }

        protected virtual void SetToggle(int i, bool state)
        {
            m_Toggles[i].isOn = state;
        }
    }
}
