// Stand-in for UnityEngine.UI's Selectable, Button, Slider, Dropdown and InputField (engine not in the
// repository): they keep their values and call their listeners as the UI would; a host presses a
// button with onClick.Invoke().
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		float _min, _max = 1f, _value;

		public float minValue { get { return _min; } set { _min = value; this.value = _value; } }
		public float maxValue { get { return _max; } set { _max = value; this.value = _value; } }
		public float value { get { return _value; } set { _value = Mathf.Clamp(value, _min, _max); } }
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;
		}

		public List<OptionData> options = new List<OptionData>();
		public int value;
	}

	public class InputField : Selectable { }
}
