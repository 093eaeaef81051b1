// Stand-in for UnityEngine.EventSystems' drag interfaces and pointer data (engine not in the
// repository): no event system runs; a host drives a drag by calling OnBeginDrag, OnDrag and
// OnEndDrag itself with a new PointerEventData.
namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
