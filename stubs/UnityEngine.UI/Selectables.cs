// Stand-in for UnityEngine.UI controls (not the real one): they hold their state and raise their events when it changes; a tap is onClick.Invoke().
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}
	}

	public class Button : Selectable
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		/// <summary>
		/// Nothing here checks interactable before the listeners run; in Unity, pointer and submit
		/// clicks on a non-interactable button are ignored.
		/// </summary>
		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}
	}

	public class Toggle : Selectable
	{
		[System.Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) {
					m_Group.UnregisterToggle(this);
				}
				m_Group = value;
				if (m_Group != null && IsActive()) {
					m_Group.RegisterToggle(this);
					if (m_IsOn) {
						m_Group.NotifyToggleOn(this);
					}
				}
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) {
					return;
				}
				m_IsOn = value;
				// In an active group the last toggle on stays on unless the group allows none.
				if (m_Group != null && IsActive()) {
					if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)) {
						m_IsOn = true;
						m_Group.NotifyToggleOn(this);
					}
				}
				onValueChanged.Invoke(m_IsOn);
			}
		}

		void OnEnable()
		{
			if (m_Group != null) {
				m_Group.RegisterToggle(this);
			}
		}

		void OnDisable()
		{
			if (m_Group != null) {
				m_Group.UnregisterToggle(this);
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;

		[System.NonSerialized]
		List<Toggle> m_ToggleList;

		List<Toggle> m_Toggles { get { return m_ToggleList ?? (m_ToggleList = new List<Toggle>()); } }

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle)) {
				m_Toggles.Add(toggle);
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		/// <summary>
		/// Turns the others off for any toggle passed in, unlike Unity, which throws
		/// ArgumentException when the toggle is not registered in the group.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (var other in m_Toggles.ToArray()) {
				if (other != toggle) {
					other.isOn = false;
				}
			}
		}

		public bool AnyTogglesOn()
		{
			return m_Toggles.Exists(t => t.isOn);
		}
	}

	public class Slider : Selectable
	{
		[System.Serializable]
		public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;

		public float minValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; this.value = m_Value; }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; this.value = m_Value; }
		}

		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (v == m_Value) {
					return;
				}
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	// No dragging here: the position is the state the code sets; the content is not moved.
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] Vector2 m_NormalizedPosition;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set { m_NormalizedPosition = value; }
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}
	}

	public class InputField : Selectable
	{
		[System.Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = string.Empty;
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		// A new text fires onValueChanged, as Unity's does.
		public string text
		{
			get { return m_Text; }
			set {
				// No character limit or content-type check is applied to the new text, unlike
				// Unity's InputField.
				string v = value ?? string.Empty;
				if (m_Text == v) {
					return;
				}
				m_Text = v;
				onValueChanged.Invoke(m_Text);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[System.Serializable]
		public class OptionData
		{
			public string text;

			public OptionData(string text)
			{
				this.text = text;
			}
		}

		[System.Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		public DropdownEvent onValueChanged = new DropdownEvent();

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value; }
		}

		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0) {
					return;
				}
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				onValueChanged.Invoke(m_Value);
			}
		}
	}
}
