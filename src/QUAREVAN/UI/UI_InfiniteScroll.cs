/*
 * Drives a horizontal ScrollRect as a carousel. It lays the content's children out at ItemDistance
 * spacing, can wrap them into an endless loop, and eases the content toward a target slot after a
 * drag, an arrow press or a tap. Update moves the content toward _lerpTarget and restyles the item
 * under the view and one neighbour by how far the content sits between their slots, dimming all
 * the rest. Drag handlers choose between a one-slot fast swipe and snapping to the nearest slot.
 * ArrangeAnimations then plays table animations by comparing _currentScreen with
 * _oldCurrentScreen.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QUAREVAN.UI
{
	// Infinite scroller with focus support for UI elements

	// Locks to the closest item in the list

	[RequireComponent(typeof(ScrollRect))]
	public class UI_InfiniteScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		#region FIELDS

		[Tooltip("Check this to make an infinity scroll")]
		public bool IsInfinity;

		[Tooltip("Check this use to go next/pev item with small movement of mouse/touch")]
		public bool UseFastSwipe = true;

		[Tooltip("Distance between two items in scroll view")]
		public float ItemDistance = 7.5f;

		[Tooltip("Speed of scroll's transition speed")]
		public float TransitionSpeed = 7.5f;

		[Tooltip("Difference between beginning and of touch/mouse must be minimum this value to count as fast swipe")]
		public int FastSwipeThresholdMin = 100;

		[Tooltip("Difference between beginning and of touch/mouse must be maximum this value to count as fast swipe")]
		public int FastSwipeThresholdMax = 200;

		[Tooltip("Item of the desired start index")]
		public int StartingScreen;

		/// <summary>
		/// Hidden while a drag is in progress and whenever the focused table is locked; shown on
		/// drag end and when an unlocked table gains focus.
		/// </summary>
		public GameObject Effects;
		/// <summary>
		/// Indexed by slot modulo its own length. Animations and taps use this length, while layout
		/// uses the content's child count.
		/// </summary>
		public TableItem[] TableItems;

		private ScrollRect _scrollRect;
		/// <summary>
		/// Frame limit for a fast swipe. _fastSwipeCounter gains one per Update during a drag, so
		/// at 60 fps this is about half a second.
		/// </summary>
		private int _fastSwipeTarget = 30;
		/// <summary>
		/// The content position Update eases toward while _lerp is true. _lerp goes false on
		/// arrival or as soon as a drag moves.
		/// </summary>
		private Vector3 _lerpTarget;
		private bool _lerp = true;

		/// <summary>
		/// Filled in Awake in sibling order. Later sibling reordering does not change this list, so
		/// each index stays tied to one item.
		/// </summary>
		private List<RectTransform> _items = new List<RectTransform>();
		private Transform _scrollContent;

		/// <summary>
		/// The screen before the latest drag or arrow step; ArrangeAnimations does nothing while it
		/// equals _currentScreen.
		/// </summary>
		private int _oldCurrentScreen = 0;

		private int _itemCount;

		/// <summary>
		/// True until the first OnDrag of a gesture, which then runs OnBeginDrag itself; OnEndDrag
		/// sets it again.
		/// </summary>
		private bool _startDrag = true;

		private Vector2 _newAnchoredPosition = Vector2.zero;

		private int _startScreen;
		private int _fastSwipeCounter = 0;

		private float _toucPosBegin = 0;

		private float _touchPosEnd = 0;

		/// <summary>
		/// Half the loop width. With 5 items at spacing 7.5 it is 18.75, and an item farther than
		/// that from the scroll rect's origin gets wrapped.
		/// </summary>
		private float _disableMarginX = 0;

		private bool _fastSwipeTimer = false;

		private bool _fastSwipe = false;

		/// <summary>
		/// In infinite mode this is unbounded, for example -1 or 7, so readers fold it with Modulo
		/// before indexing.
		/// </summary>
		public int _currentScreen;

		public MainMenuController MainMenuController;

		#endregion

		#region UNITY_FUNCTIONS

		private void Awake()
		{
			_scrollRect = GetComponent<ScrollRect>();

			// Only infinite mode wraps items, so only it needs to react to every scroll change.
			if (IsInfinity)
				_scrollRect.onValueChanged.AddListener(OnScroll);

			_scrollContent = _scrollRect.content;

			// The count is taken once here; children added later are not laid out or styled.
			_itemCount = _scrollContent.childCount;
			for (int i = 0; i < _itemCount; i++)
			{
				_items.Add(_scrollRect.content.GetChild(i).GetComponent<RectTransform>());
			}

			if (StartingScreen >= _itemCount)
				Debug.LogError("StartingScreen must be smaller or equal to item count in scroll view content");

			_lerp = true;

			// Layout groups or a size fitter would override the positions set below, so they are
			// switched off first.
			DisableGridComponents();

			ManageAnchors();
			ManageScreenPositions();
		}

		private void Start()
		{
		}

		private void DisableGridComponents()
		{
			_disableMarginX = ItemDistance * _itemCount / 2f;

			if (_scrollContent.GetComponent<VerticalLayoutGroup>() != null)
				_scrollContent.GetComponent<VerticalLayoutGroup>().enabled = false;

			if (_scrollContent.GetComponent<HorizontalLayoutGroup>() != null)
				_scrollContent.GetComponent<HorizontalLayoutGroup>().enabled = false;

			if (_scrollContent.GetComponent<GridLayoutGroup>() != null)
				_scrollContent.GetComponent<GridLayoutGroup>().enabled = false;

			if (_scrollContent.GetComponent<ContentSizeFitter>() != null)
				_scrollContent.GetComponent<ContentSizeFitter>().enabled = false;
		}

		private void ManageAnchors()
		{
			// The content pivot and each item's anchors are set to the left middle, so horizontal
			// offsets are measured from the content's left edge.
			_scrollContent.GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);

			for (int i = 0; i < _itemCount; i++)
			{
				_items[i].GetComponent<RectTransform>().anchorMax = new Vector2(0f, 0.5f);
				_items[i].GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0.5f);
			}
		}

		private void ManageScreenPositions()
		{
			if (IsInfinity)
			{
				// Places about half the items to the right of StartingScreen's slot at 0, 1, 2...
				// spacings from it, then the rest to the left at -1, -2... With 5 items and start 0,
				// items 0 and 1 go right and items 4, 3, 2 go left.
				int posMultipler = 0;
				int examinedItemCount = 0;

				int i = StartingScreen;
				do
				{
					_items[i].localPosition = new Vector3((StartingScreen + posMultipler) * ItemDistance, 0, 0);
					i++;
					i %= _itemCount;
					posMultipler++;
					examinedItemCount++;
				} while (examinedItemCount != _itemCount / 2);

				// The second pass keeps examinedItemCount running and walks backward from the item
				// just before StartingScreen. With 5 items and start 2, it begins at item 1.
				posMultipler = 1;

				i = (_itemCount - 1 + StartingScreen) % _itemCount;

				do
				{
					_items[i].localPosition = new Vector3((StartingScreen - posMultipler) * ItemDistance, 0, 0);
					i--;
					i = Modulo(i, _itemCount);
					posMultipler++;
					examinedItemCount++;
				} while (examinedItemCount != _itemCount);

				_currentScreen = StartingScreen;
				// The content starts on StartingScreen's slot, as arrows and styling read it.
				_scrollContent.localPosition = _lerpTarget = new Vector3(-StartingScreen * ItemDistance, 0, 0);

				// Wraps any item placed beyond half the loop width before the first frame.
				ArrangeChildIndex();
			}
			else
			{
				for (int i = 0; i < _itemCount; i++)
				{
					// Without wrapping, item i simply sits at slot i.
					_items[i].localPosition = new Vector3(i * ItemDistance, 0, 0);
				}
			}
		}

		public void Update()
		{
			if (_lerp)
			{
				// This is an exponential ease. Each frame covers TransitionSpeed * deltaTime of
				// the remaining gap (7.5 * 0.016 is about 12%), and the content snaps to the
				// target once it is within 0.005.
				_scrollContent.localPosition = Vector3.Lerp(_scrollContent.localPosition, _lerpTarget,
					TransitionSpeed * Time.deltaTime);
				if (Vector3.Distance(_scrollContent.localPosition,
					    _lerpTarget) < 0.005f)
				{
					_lerp = false;
					_scrollContent.localPosition = _lerpTarget;
				}
			}

			if (_fastSwipeTimer)
			{
				// Counts frames between drag start and end to judge a fast swipe.
				_fastSwipeCounter++;
			}

			float currentPos = _scrollContent.localPosition.x;
			// The slot whose range holds the content's position; with 7.5 spacing, slot 1 runs
			// from -7.5 to -15.
			int index = (int) -(currentPos / ItemDistance);
			// Folds slots from the wrapped loop back into range; slot -1 with 5 items becomes item
			// 4.
			index = Modulo((index), _itemCount);
			int nextIndex;

			// For content at or left of zero, index blends with the next item. At x -10 with
			// spacing 7.5, the limits are 7.5 and 15 and t is 0.33, so item 1 scales to 0.9 and
			// item 2 to 0.8.
			if (currentPos <= 0)
			{
				float scale =
					Mathf.Lerp(1, 0.7f, Mathf.InverseLerp(FindLimits(currentPos, false, 1),
						FindLimits(currentPos, true, 1), -currentPos));
				float brightness =
					Mathf.Lerp(1, 0.55f, Mathf.InverseLerp(FindLimits(currentPos, false, 1),
						FindLimits(currentPos, true, 1), -currentPos));
				_items[index].transform.localScale = new Vector3(scale, scale, 0);

				_items[index].transform.GetChild(0).GetComponent<SkeletonGraphic>().color =
					new Color(brightness, brightness, brightness);

				// Only items with more than two children have the Image, Text and CanvasGroup
				// parts styled here. Child 0 must hold a SkeletonGraphic on every item.
				if (_items[index].transform.childCount > 2)
				{
					// Text red and green blend between a focused pair and a dimmed pair with the
					// same t as scale, while blue stays 0.
					float red = Mathf.Lerp(0.92941177f, 0.59607846f,
						Mathf.InverseLerp(FindLimits(currentPos, false, 1), FindLimits(currentPos, true, 1), -currentPos));
					float green = Mathf.Lerp(0.81960785f, 0.5254902f,
						Mathf.InverseLerp(FindLimits(currentPos, false, 1), FindLimits(currentPos, true, 1), -currentPos));
					_items[index].transform.GetChild(1)
								 .GetChild(1).GetComponent<Image>()
								 .color = new Color(brightness, brightness, brightness);
					_items[index].transform.GetChild(1)
								 .GetChild(3).GetComponent<Image>()
								 .color = new Color(brightness, brightness, brightness);
					_items[index].transform.GetChild(1)
								 .GetChild(0).GetComponent<Text>()
								 .color = new Color(red, green, 0);
					_items[index].transform.GetChild(1)
								 .GetChild(2).GetComponent<Text>()
								 .color = new Color(red, green, 0);
					float difAlpha = Mathf.Lerp(1f, 0.4f,
						Mathf.InverseLerp(FindLimits(currentPos, false, 1), FindLimits(currentPos, true, 1), -currentPos));
					_items[index].transform.GetChild(2)
								 .GetChild(2).GetComponent<CanvasGroup>()
								 .alpha = difAlpha;
				}

				// The neighbour takes the reverse blend, so the two items trade looks as the
				// content crosses a slot. At t 0 the neighbour is at 0.7 and 0.55.
				scale =
					Mathf.Lerp(0.7f, 1, Mathf.InverseLerp(FindLimits(currentPos, false, 1), FindLimits(currentPos, true, 1),
						-currentPos));
				brightness =
					Mathf.Lerp(0.55f, 1, Mathf.InverseLerp(FindLimits(currentPos, false, 1), FindLimits(currentPos, true, 1),
						-currentPos));
				nextIndex = Modulo(index + 1, _itemCount);
				_items[nextIndex].transform.localScale = new Vector3(scale, scale, 0);
				_items[nextIndex].transform.GetChild(0).GetComponent<SkeletonGraphic>().color =
					new Color(brightness, brightness, brightness);

				if (_items[nextIndex].transform.childCount > 2)
				{
					float red = Mathf.Lerp(0.59607846f, 0.92941177f,
						Mathf.InverseLerp(FindLimits(currentPos, false, 1), FindLimits(currentPos, true, 1), -currentPos));
					float green = Mathf.Lerp(0.5254902f, 0.81960785f,
						Mathf.InverseLerp(FindLimits(currentPos, false, 1), FindLimits(currentPos, true, 1), -currentPos));
					_items[nextIndex].transform.GetChild(1)
									.GetChild(1).GetComponent<Image>()
									.color = new Color(brightness, brightness, brightness);
					_items[nextIndex].transform.GetChild(1)
									.GetChild(3).GetComponent<Image>()
									.color = new Color(brightness, brightness, brightness);
					_items[nextIndex].transform.GetChild(1)
									.GetChild(0).GetComponent<Text>()
									.color = new Color(red, green, 0);
					_items[nextIndex].transform.GetChild(1)
									.GetChild(2).GetComponent<Text>()
									.color = new Color(red, green, 0);
					float difAlpha = Mathf.Lerp(0.4f, 1f,
						Mathf.InverseLerp(FindLimits(currentPos, false, 1), FindLimits(currentPos, true, 1), -currentPos));

					_items[nextIndex].transform.GetChild(2)
									.GetChild(2).GetComponent<CanvasGroup>()
									.alpha = difAlpha;
				}
			}
			else
			{
				// For positive x, direction -1 measures slots on the positive side and blends with
				// the previous item. At x 10 with spacing 7.5, index is slot -1 and t is 0.33,
				// giving 0.9 for it and 0.8 for slot -2.
				float scale =
					Mathf.Lerp(1, 0.7f, Mathf.InverseLerp(FindLimits(currentPos, false, -1),
						FindLimits(currentPos, true, -1), currentPos));
				float brightness =
					Mathf.Lerp(1, 0.55f, Mathf.InverseLerp(FindLimits(currentPos, false, -1),
						FindLimits(currentPos, true, -1), currentPos));
				_items[index].transform.localScale = new Vector3(scale, scale, 0);

				_items[index].transform.GetChild(0).GetComponent<SkeletonGraphic>().color =
					new Color(brightness, brightness, brightness);

				if (_items[index].transform.childCount > 2)
				{
					float red = Mathf.Lerp(0.92941177f, 0.59607846f,
						Mathf.InverseLerp(FindLimits(currentPos, false, -1), FindLimits(currentPos, true, -1), currentPos));
					float green = Mathf.Lerp(0.81960785f, 0.5254902f,
						Mathf.InverseLerp(FindLimits(currentPos, false, -1), FindLimits(currentPos, true, -1), currentPos));
					_items[index].transform.GetChild(1)
								 .GetChild(1).GetComponent<Image>()
								 .color = new Color(brightness, brightness, brightness);
					_items[index].transform.GetChild(1)
								 .GetChild(3).GetComponent<Image>()
								 .color = new Color(brightness, brightness, brightness);
					_items[index].transform.GetChild(1)
								 .GetChild(0).GetComponent<Text>()
								 .color = new Color(red, green, 0);
					_items[index].transform.GetChild(1)
								 .GetChild(2).GetComponent<Text>()
								 .color = new Color(red, green, 0);
					float difAlpha = Mathf.Lerp(1f, 0.4f,
						Mathf.InverseLerp(FindLimits(currentPos, false, -1), FindLimits(currentPos, true, -1), currentPos));
					_items[index].transform.GetChild(2)
								 .GetChild(2).GetComponent<CanvasGroup>()
								 .alpha = difAlpha;
				}

				scale =
					Mathf.Lerp(0.7f, 1, Mathf.InverseLerp(FindLimits(currentPos, false, -1),
						FindLimits(currentPos, true, -1), currentPos));
				brightness =
					Mathf.Lerp(0.55f, 1, Mathf.InverseLerp(FindLimits(currentPos, false, -1),
						FindLimits(currentPos, true, -1), currentPos));
				int previndex = Modulo(index - 1, _itemCount);
				// nextIndex also holds the previous item so the reset loop below skips it.
				nextIndex = previndex;
				_items[previndex].transform.localScale = new Vector3(scale, scale, 0);

				_items[previndex].transform.GetChild(0).GetComponent<SkeletonGraphic>().color =
					new Color(brightness, brightness, brightness);

				if (_items[previndex].transform.childCount > 2)
				{
					float red = Mathf.Lerp(0.59607846f, 0.92941177f,
						Mathf.InverseLerp(FindLimits(currentPos, false, -1), FindLimits(currentPos, true, -1), currentPos));
					float green = Mathf.Lerp(0.5254902f, 0.81960785f,
						Mathf.InverseLerp(FindLimits(currentPos, false, -1), FindLimits(currentPos, true, -1), currentPos));
					_items[previndex].transform.GetChild(1)
									 .GetChild(1).GetComponent<Image>()
									 .color = new Color(brightness, brightness, brightness);
					_items[previndex].transform.GetChild(1)
									 .GetChild(3).GetComponent<Image>()
									 .color = new Color(brightness, brightness, brightness);
					_items[previndex].transform.GetChild(1)
									 .GetChild(0).GetComponent<Text>()
									 .color = new Color(red, green, 0);
					_items[previndex].transform.GetChild(1)
									 .GetChild(2).GetComponent<Text>()
									 .color = new Color(red, green, 0);
					float difAlpha = Mathf.Lerp(0.4f, 1f,
						Mathf.InverseLerp(FindLimits(currentPos, false, -1), FindLimits(currentPos, true, -1), currentPos));

					_items[previndex].transform.GetChild(2)
									 .GetChild(2).GetComponent<CanvasGroup>()
									 .alpha = difAlpha;
				}
			}

			// Every item other than the two blended ones is reset to the fully dimmed look on
			// every frame.
			for (int i = 0; i < _itemCount; i++)
			{
				if (i != index && i != nextIndex)
				{
					_items[i].transform.localScale = new Vector3(0.7f, 0.7f, 0);
					_items[i].transform.GetChild(0).GetComponent<SkeletonGraphic>().color =
						new Color(0.55f, 0.55f, 0.55f);

					if (_items[i].transform.childCount > 2)
					{
						_items[i].transform.GetChild(1)
								 .GetChild(1).GetComponent<Image>()
								 .color = new Color(0.55f, 0.55f, 0.55f);
						_items[i].transform.GetChild(1)
								 .GetChild(3).GetComponent<Image>()
								 .color = new Color(0.55f, 0.55f, 0.55f);
						_items[i].transform.GetChild(1)
								 .GetChild(0).GetComponent<Text>()
								 .color = new Color(0.59607846f, 0.5254902f, 0);
						_items[i].transform.GetChild(1)
								 .GetChild(2).GetComponent<Text>()
								 .color = new Color(0.59607846f, 0.5254902f, 0);
						_items[i].transform.GetChild(2)
								 .GetChild(2).GetComponent<CanvasGroup>()
								 .alpha = 0.4f;
					}
				}
			}
		}

		public void OnScroll(Vector2 pos)
		{
			// Runs on each scroll value change, including the eased moves from Update.
			ArrangeChildIndex();
		}

		#endregion

		#region INTERFACE_IMPLEMENTATIONS

		public void OnBeginDrag(PointerEventData eventData)
		{
			// Hides effects and starts the frame counter. _oldCurrentScreen records where the
			// gesture began, for ArrangeAnimations at drag end.
			Effects.SetActive(false);
			_fastSwipeCounter = 0;
			_fastSwipeTimer = true;
			_currentScreen = CurrentScreen();
			this._oldCurrentScreen = this._currentScreen;
			// Reads the pointer through Input.mousePosition in screen pixels rather than from
			// eventData.
			this._toucPosBegin = Input.mousePosition.x;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			Effects.SetActive(true);
			Vector3 endpos = Input.mousePosition;
			float posDif = 0;
			this._touchPosEnd = endpos.x;
			// A positive posDif means the pointer moved left, which steps to the next slot.
			// Dragging from 500 to 350 within 30 frames gives 150, a fast swipe to _currentScreen
			// + 1.
			posDif = this._toucPosBegin - this._touchPosEnd;

			if (UseFastSwipe)
			{
				this._startDrag = true;

				this._fastSwipe = false;
				this._fastSwipeTimer = false;
				// A fast swipe must be short in time and between the min and max pixel distances,
				// in either direction.
				if (_fastSwipeCounter <= _fastSwipeTarget)
				{
					if (Mathf.Abs(posDif) > FastSwipeThresholdMin && Mathf.Abs(posDif) < FastSwipeThresholdMax)
					{
						_fastSwipe = true;
					}
				}

				if (_fastSwipe)
				{
					if (posDif < 0)
					{
						_lerp = true;
						_currentScreen--;
						if (!IsInfinity)
							if (_currentScreen < 0)
								_currentScreen = 0;

						// The target is the unwrapped slot times spacing. Only without infinite
						// mode is the slot clamped to the item range.
						_lerpTarget = new Vector3(-_currentScreen * ItemDistance, 0, 0);
					}
					else if (posDif > 0)
					{
						_lerp = true;
						_currentScreen++;
						if (!IsInfinity)
							if (_currentScreen >= _itemCount)
								_currentScreen = _itemCount - 1;

						_lerpTarget = new Vector3(-_currentScreen * ItemDistance, 0, 0);
					}

					ArrangeAnimations();
				}
				else
				{
					_startDrag = true;

					_lerp = true;
					// When the swipe is too slow, too short or too long, the content snaps to the
					// nearest slot, and that slot becomes the screen.
					_lerpTarget = FindClosestFrom(_scrollContent.localPosition);

					_currentScreen = CurrentScreen();

					ArrangeAnimations();
				}
			}
			else
			{
				this._startDrag = true;

				// With fast swipe turned off, every drag ends by snapping to the nearest slot.
				this._lerp = true;
				this._lerpTarget = FindClosestFrom(this._scrollContent.localPosition);

				this._currentScreen = CurrentScreen();

				ArrangeAnimations();
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Stops easing so the ScrollRect's own drag moves the content freely.
			this._lerp = false;

			if (this._startDrag)
			{
				this.OnBeginDrag(eventData);
				this._startDrag = false;
			}
		}

		#endregion

		#region PUBLIC METHODS

		/// <summary>
		/// Returns the lower or upper edge of the slot containing x in the given direction. With
		/// spacing 7.5 and x -10, the slot is 1 and the limits are 7.5 and 15.
		/// </summary>
		public float FindLimits(float x, bool isUpper, int direction = 1)
		{
			// The cast truncates toward zero. Direction -1 is used for positive x so the slot
			// number comes out non-negative on either side.
			int firstIndex = (int) (-direction * x / ItemDistance);
			if (isUpper)
				return (firstIndex + 1) * ItemDistance;
			else
				return firstIndex * ItemDistance;
		}

		public Vector3 FindClosestFrom(Vector3 start)
		{
			// x -10 at spacing 7.5 gives -1.33, which rounds to -1, so the result is -7.5. Without
			// infinite mode it is clamped between the last slot and 0.
			float divided = start.x / ItemDistance;
			divided = Mathf.Round(divided);
			if (!IsInfinity)
				divided = Mathf.Clamp(divided, -(_itemCount - 1), 0);

			return new Vector3(divided * ItemDistance, 0, 0);
		}

		public int CurrentScreen()
		{
			// Rounds rather than truncates. Content at -10 gives 1.33, so screen 1; without
			// infinite mode the result is clamped to the item range.
			float r = (-_scrollContent.localPosition.x / ItemDistance);
			r = Mathf.RoundToInt(r);
			if (!IsInfinity)
				r = Mathf.Clamp(r, 0, _itemCount - 1);
			return (int) r;
		}

		int Modulo(int a, int b)
		{
			// Gives a remainder from 0 to b - 1 even for negative a: Modulo(-1, 5) is 4. A b of 0
			// throws DivideByZeroException.
			return (a % b + b) % b;
		}

		private void ArrangeChildIndex()
		{
			for (int i = 0; i < _items.Count; i++)
			{
				{
					// Compares each item's position in the scroll rect's local space against half
					// the loop width.
					if (_scrollRect.transform.InverseTransformPoint(_items[i].gameObject.transform.position).x >
					    _disableMarginX)
					{
						_newAnchoredPosition = _items[i].anchoredPosition;
						// Moves the item one full loop to the other side. With 5 items at 7.5, an
						// item at 22.5 jumps back by 37.5 to -15.
						_newAnchoredPosition.x -= _itemCount * ItemDistance;
						_items[i].anchoredPosition = _newAnchoredPosition;

						// Also rotates the sibling order by one, moving the last child to the
						// front.
						_scrollContent.GetChild(_itemCount - 1).transform.SetAsFirstSibling();
					}
					else if (_scrollRect.transform.InverseTransformPoint(_items[i].gameObject.transform.position).x <
					         -_disableMarginX)
					{
						_newAnchoredPosition = _items[i].anchoredPosition;
						_newAnchoredPosition.x += _itemCount * ItemDistance;
						_items[i].anchoredPosition = _newAnchoredPosition;

						// The mirror case moves the first child to the back.
						_scrollContent.GetChild(0).transform.SetAsLastSibling();
					}
				}
			}
		}

		private void ChangeCurrentScreen(bool increment)
		{
			// When ArrowPressed steps twice, the second call overwrites this with the middle
			// screen, so animation 3 goes to that intermediate item.
			_oldCurrentScreen = _currentScreen;
			if (increment)
				_currentScreen++;
			else
				_currentScreen--;

			if (!IsInfinity)
				if (_currentScreen < 0)
					_currentScreen = 0;

			if (!IsInfinity)
				if (_currentScreen >= _itemCount)
					_currentScreen = _itemCount - 1;

			ArrangeAnimations();
		}

		/// <summary>
		/// Plays 1 on the new focused table, 3 on the one that just lost focus and 4 on all others
		/// and on locked ones. _oldCurrentScreen is the screen when the drag began or before the
		/// last arrow or tap move.
		/// </summary>
		private void ArrangeAnimations()
		{
			if (_oldCurrentScreen == _currentScreen)
				return;

			// Uses TableItems' length, not the child count, so _currentScreen is folded per table
			// array.
			int screenCount = TableItems.Length;

			for (int i = 0; i < screenCount; i++)
			{
				if (i == Modulo(_currentScreen, screenCount))
				{
					//AKTIF
					if (TableItems[i].LockScreen != null && TableItems[i].LockScreen.activeSelf == true)
					{
						Effects.SetActive(false);
						TableItems[i].PlayAnim(4);
					}
					else
					{
						Effects.SetActive(true);
						TableItems[i].PlayAnim(1);
					}
				}

				else if (i == Modulo(_oldCurrentScreen, screenCount))
				{
					if (TableItems[i].LockScreen != null && TableItems[i].LockScreen.activeSelf == true)
					{
						TableItems[i].PlayAnim(4);
					}
					else
						TableItems[i].PlayAnim(3);
				}
				else
				{
					//PASIF
					TableItems[i].PlayAnim(4);
				}
			}
		}

		public void ArrowPressed(bool isLeft, bool isDouble)
		{
			// Re-enables easing, which a drag may have turned off, so the content moves to the new
			// target.
			this._lerp = true;
			if (isLeft)
			{
				ChangeCurrentScreen(false);
				if (isDouble)
				{
					ChangeCurrentScreen(false);
				}
			}
			else
			{
				ChangeCurrentScreen(true);
				if (isDouble)
				{
					ChangeCurrentScreen(true);
				}
			}

			// Runs after one or two steps, so a double press lands two slots away.
			this._lerpTarget = new Vector3(-this._currentScreen * ItemDistance, 0, 0);
		}

		public void TableButtonPressed(int id)
		{
			int screenCount = TableItems.Length;
			int focusedIndex = Modulo(_currentScreen, screenCount);
			// Tapping the focused table runs its action; ids outside 0 to 4 then do nothing.
			if (focusedIndex == id)
			{
				if (id == 0)
				{
					MainMenuController.OpenCrateRoom(4);
				}
				else if (id == 1)
				{
					MainMenuController.OpenCrateRoom(0);
				}
				else if (id == 2)
				{
					MainMenuController.OpenCrateRoom(1);
				}
				else if (id == 3)
				{
					MainMenuController.OpenCrateRoom(2);
				}
				else if (id == 4)
				{
					MainMenuController.SocialBonusButtonPressed();
				}
			}

			else if (Modulo(id + 1, screenCount) == focusedIndex)
			{
				// With 5 tables and focus 2, tapping 1 steps left once, tapping 0 steps left twice
				// and tapping 4 steps right twice. Tables more than two away do nothing.
				ArrowPressed(true, false);
			}
			else if (Modulo(id + 2, screenCount) == focusedIndex)
			{
				ArrowPressed(true, true);
			}
			else if (Modulo(id - 1, screenCount) == focusedIndex)
			{
				ArrowPressed(false, false);
			}
			else if (Modulo(id - 2, screenCount) == focusedIndex)
			{
				ArrowPressed(false, true);
			}
		}

		public void UnlockTableButtonPressed(int id)
		{
			Debug.Log("scroll UnlockTableButtonPressed");
			int screenCount = TableItems.Length;
			int focusedIndex = Modulo(_currentScreen, screenCount);
			if (focusedIndex == id)
			{
				Debug.Log("I am middle element");
				// Passes the id minus one, so id 0 reaches the controller as -1.
				MainMenuController.UnlockTableButtonPressed(id - 1);
			}
			else
			{
				Debug.Log("I am side element");
				if (Modulo(id + 1, screenCount) == focusedIndex)
				{
					// An unfocused tap scrolls toward that table by one or two steps, as in
					// TableButtonPressed.
					ArrowPressed(true, false);
				}
				else if (Modulo(id + 2, screenCount) == focusedIndex)
				{
					ArrowPressed(true, true);
				}
				else if (Modulo(id - 1, screenCount) == focusedIndex)
				{
					ArrowPressed(false, false);
				}
				else if (Modulo(id - 2, screenCount) == focusedIndex)
				{
					ArrowPressed(false, true);
				}
			}
		}

		#endregion
	}
}
