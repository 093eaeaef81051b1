// Stand-in for UnityEngine.UI's ScrollRect, Scrollbar, AspectRatioFitter and layout components (engine
// not in the repository): they keep what the scripts set; nothing is laid out or drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable { }

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : Behaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public Scrollbar horizontalScrollbar { get; set; }
		public Scrollbar verticalScrollbar { get; set; }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
	}

	public class AspectRatioFitter : Behaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

		public AspectMode aspectMode;
		public float aspectRatio = 1f;
	}

	public class GridLayoutGroup : Behaviour { }
	public class HorizontalLayoutGroup : Behaviour { }
	public class VerticalLayoutGroup : Behaviour { }
	public class ContentSizeFitter : Behaviour { }
}
