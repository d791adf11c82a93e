using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// An on/off switch built on Selectable, as Unity's Toggle, whose effect subclasses can replace.
    /// A click flips it; in a ToggleGroupOverride turning one on turns the others off, and the last
    /// one on stays on unless the group allows switching off.
    /// </summary>
    public class ToggleBase : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        /// <summary>
        /// Shown while on and hidden while off, e.g. a checkmark.
        /// </summary>
        public Graphic graphic;

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField]
        private ToggleGroupOverride m_Group;

        [SerializeField]
        private bool m_IsOn;

        public ToggleGroupOverride group
        {
            get { return m_Group; }
            set
            {
                SetToggleGroup(value, true);
                PlayEffect(true);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        /// <summary>
        /// Sets isOn without invoking onValueChanged.
        /// </summary>
        public void SetNoCallback(bool value)
        {
            Set(value, false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
            PlayEffect(true);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        private void SetToggleGroup(ToggleGroupOverride newGroup, bool setMemberValue)
        {
            ToggleGroupOverride oldGroup = m_Group;
            if (m_Group != null)
                m_Group.UnregisterToggle(this);

            if (setMemberValue)
                m_Group = newGroup;

            if (newGroup != null && IsActive())
                newGroup.RegisterToggle(this);

            // A toggle that joins a new group already on turns the group's others off.
            if (newGroup != null && newGroup != oldGroup && isOn && IsActive())
                newGroup.NotifyToggleOn(this);
        }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
                return;

            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }

            PlayEffect();
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        protected virtual void PlayEffect()
        {
            PlayEffect(false);
        }

        /// <summary>
        /// Fades the graphic in when on and out when off.
        /// </summary>
        protected virtual void PlayEffect(bool forceInstant)
        {
            if (graphic == null)
                return;

            graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, forceInstant ? 0f : 0.1f, true);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
                return;

            isOn = !isOn;
        }
    }
}
