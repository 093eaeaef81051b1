/*
 * Snaps a horizontal ScrollRect's content to one of a list of child positions. Awake resizes and
 * shifts the content by its child count, Start builds the page list with DistributePages and picks
 * the starting page, and Update eases the content toward _lerp_target while _lerp is set. The
 * button methods, GoToScreen and the drag handlers only choose a target and set _lerp, and OnDrag
 * clears it. A drag that is short in both frames and pixels moves one page; any other drag snaps
 * to the nearest page. _currentScreen is shared by all of these and indexes _positions.
 */
using System;
using System.Collections.Generic;

using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{

    [RequireComponent(typeof(ScrollRect))]
    [AddComponentMenu("Layout/Extensions/Horizontal Scroll Snap")]
    public class HorizontalScrollSnap : MonoBehaviour,
                                        IBeginDragHandler, IEndDragHandler, IDragHandler  
    {
        public bool profile;
        public bool deck;
        public bool deckCount;
        public bool tables;
       
        [Tooltip("Transition speed between pages. (optional)")]
        public float transitionSpeed = 7.5f;
        
       
        
        private int _screens = 1;
        private Transform _screensContainer;
        
        /// <summary>
        /// While set, Update counts frames into _fastSwipeCounter; it is set in OnBeginDrag and
        /// cleared in OnEndDrag.
        /// </summary>
        private bool _fastSwipeTimer = false;
        private int _fastSwipeCounter = 0;
        private int _fastSwipeTarget = 30;
        /// <summary>
        /// Page positions in the content's local space, rebuilt by DistributePages; page indexes
        /// such as _currentScreen refer to this list, not to the child order.
        /// </summary>
        public List<Vector3> _positions;

        private ScrollRect _scroll_rect;
        private Vector3 _lerp_target;
        private bool _lerp;

        [Tooltip("The gameobject that contains toggles which suggest pagination. (optional)")]
        public GameObject Pagination;
        [Tooltip("Button to go to the next page. (optional)")]
        public GameObject NextButton;
        [Tooltip("Button to go to the previous page. (optional)")]
        public GameObject PrevButton;

        [Tooltip("The currently active page")]
        [SerializeField]
        public int _currentScreen;

        [Tooltip("The screen / page to start the control on")]
        public int StartingScreen;



        [Tooltip("The distance between two pages, by default 3 times the height of the control")]
        public int PageStep;

        public bool UseFastSwipe = true;

       
        public int FastSwipeThreshold = 100;
        bool fastSwipe = false;
        float toucPosBegin;
        float touchPosEnd;

        /// <summary>
        /// Set at every drag end, so the first OnDrag of the next gesture runs OnBeginDrag again;
        /// OnDrag clears it right after.
        /// </summary>
        private bool _startDrag = true;

        /// <summary>
        /// A fast swipe needs the distance between begin and end touch x strictly between Min and Max
        /// pixels, in either direction.
        /// </summary>
        public int FastSwipeThresholdMin = 100;
        public int FastSwipeThresholdMax = 200;

        /// <summary>
        ///  The page number currently being displayed (0 is first page)
        /// </summary>
        public int CurrentPage
        {
            get { return _currentScreen; }
        }


        public event Action ScreenChanged;

        private void Awake()
        {
                 _scroll_rect = gameObject.GetComponent<ScrollRect>();
            _screensContainer = _scroll_rect.content;
            
            _screens = _screensContainer.childCount;

            RectTransform contentRect = _screensContainer.GetComponent<RectTransform>();
            // Width grows by 267 for each child beyond five and x shifts by half of that, so 8
            // children add 801 to the width and 400.5 to x; fewer than five children shrink the
            // width and shift x the other way.
            contentRect.sizeDelta=new Vector2(contentRect.sizeDelta.x + (267 * (_screens - 5)), contentRect.sizeDelta.y);
            contentRect.localPosition = new Vector3(contentRect.localPosition.x+ 133.5f * (_screens-5), contentRect.localPosition.y, contentRect.localPosition.z);
        }

        // Use this for initialization
        void Start()
        {
            if (_scroll_rect.horizontalScrollbar || _scroll_rect.verticalScrollbar)
            {
                Debug.LogWarning("Warning, using scrollbors with the Scroll Snap controls is not advised as it causes unpredictable results");
            }
            
            
            // A PageStep of 0 means three times the control's width. The cast applies before the
            // multiply, so a width of 300.7 gives 900.
            if (PageStep == 0)
            {
               PageStep = (int)_scroll_rect.GetComponent<RectTransform>().rect.width*3;
            }
            
            // Must run before the next lines, since it builds _positions and sets StartingScreen.
            DistributePages();
            _lerp = false;

            // DistributePages has just overwritten StartingScreen with half the kept page count,
            // so that value is used here, not the inspector one.
            _currentScreen = StartingScreen;
        }

        void Update()
        {
            if (_lerp)
            {
                // Covers a fixed share of the remaining distance each frame, so the motion slows
                // near the target: at a speed of 7.5 and 60 fps that is about 12.5% per frame.
                // Lerp clamps its factor at 1, so a very long frame jumps straight to the target.
                _screensContainer.localPosition = Vector3.Lerp(_screensContainer.localPosition, _lerp_target, transitionSpeed * Time.deltaTime);
                if (Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 0.005f)
                {
                    // Easing stops within 0.005 units of the target, not exactly on it.
                    _lerp = false;
                }
                if (Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 10f)
                {
                }
            }
            
            if (_fastSwipeTimer)
            {
                // Counts frames, not time, so the 30-frame limit is a shorter span at higher frame
                // rates, about half a second at 60 fps.
                _fastSwipeCounter++;
            }
        }

      

        /// <summary>
        /// Clamped at the last page, but ScreenChanged is still raised there even though nothing
        /// moved.
        /// </summary>
        public void NextScreen()
        {
            if (_currentScreen < _positions.Count-1)
            { 
                _currentScreen++;
                _lerp = true;
                _lerp_target = _positions[_currentScreen];
            }
            
            if (ScreenChanged != null)
            {
                ScreenChanged();
            }
        }

     
        
        /// <summary>
        /// Clamped at page 0, and ScreenChanged is still raised there.
        /// </summary>
        public void PreviousScreen()
        { 
            if (_currentScreen > 0)
            { 
                _currentScreen--;
                _lerp = true;
                _lerp_target = _positions[_currentScreen];
            }

            if (ScreenChanged != null)
            {
                ScreenChanged();
            }
        }

       
        /// <summary>
        /// Indexes outside _positions are ignored. Only the easing target changes: _currentScreen
        /// and ScreenChanged are left alone, so CurrentPage reports the old page until a drag or
        /// CurrentScreen() recomputes it.
        /// </summary>
        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < _positions.Count && screenIndex >= 0)
            {
                _lerp = true;
                _lerp_target = _positions[screenIndex];
            }
        }

        

       
        /// <summary>
        /// Eases toward the next page without changing _currentScreen or raising ScreenChanged.
        /// </summary>
        private void NextScreenCommand()
        {
            if (_currentScreen < _positions.Count-1)
            {
                _lerp = true;
                _lerp_target = _positions[_currentScreen+1];
            }
        }

       
        /// <summary>
        /// Eases toward the previous page without changing _currentScreen or raising ScreenChanged.
        /// </summary>
        private void PrevScreenCommand()
        {
            if (_currentScreen > 0)
            {
                _lerp = true;
                _lerp_target = _positions[_currentScreen-1];
            }
            
        }
        /// <summary>
        /// A linear search by straight-line distance over _positions. Because the test is strict, a
        /// tie keeps the earlier entry, and an empty list gives Vector3.zero.
        /// </summary>
        private Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
        {
            Vector3 closest = Vector3.zero;
            float distance = Mathf.Infinity;

            foreach (Vector3 position in _positions)
            {
                if (Vector3.Distance(start, position) < distance)
                {
                    distance = Vector3.Distance(start, position);
                    closest = position;
                }
            }

            return closest;
        }

        /// <summary>
        /// Finds the page nearest to where the content sits, stores it in _currentScreen and
        /// returns it. The exact match works because the nearest position comes from _positions
        /// itself.
        /// </summary>
        public int CurrentScreen()
        {
            Vector3 closestPosition = FindClosestFrom(_screensContainer.localPosition, _positions);

            return _currentScreen = GetPageforPosition(closestPosition);
        }

        private void DistributePages()
        {
            int offset = 0;
            int currentPosition = 0;
            for (int i = 0; i < _screensContainer.transform.childCount; i++)
            {
                Debug.Log(_screensContainer.transform.GetChild(i).name);
                Debug.Log("Page step: "+PageStep);
                RectTransform child = _screensContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();


                currentPosition = offset + (i * PageStep);
                Debug.Log("curr pos : "+currentPosition);
               
                Debug.Log("size delta: "+child.sizeDelta);
                
                Debug.Log(child.transform.position);
            }

            _screens = _screensContainer.childCount;

            _positions = new List<Vector3>();

            if (_screens > 0)
            {
                for (int i = 0; i < _screens; i++)
                {
                    // Each child's localPosition, in child order.
                    _positions.Add(_screensContainer.transform.GetChild(i).localPosition);
                }
            }

            for (int i = 0; i < _positions.Count; i++)
            {
                Debug.Log(_positions[i]);
            }
            Debug.Log(_positions.Count);
            
            List<Vector3> newPositions = new List<Vector3>();
            
            
            // Pages are kept only with more than five children. The first two and last two are
            // dropped and the rest reversed, so 8 children keep indexes 5, 4, 3, 2 and page 0 is
            // child 5. With five or fewer, _positions ends up empty and there is no page to snap
            // to.
            if (_positions.Count > 5)
            {
                for (int i = _positions.Count - 3; i >= 2; i--)
                {
                    Debug.Log(i);
                    newPositions.Add(_positions[i]);
                    Debug.Log(_positions[i]);
                }
            }
            else
            {
                
            }
            
            _positions = newPositions;
            
            
            // The middle of the kept pages, so 8 children give 2.
            StartingScreen = _positions.Count / 2;
        }


        /// <summary>
        /// Vector3 == allows only a tiny tolerance, so this finds values taken from _positions. A
        /// miss returns 0, the same index as the first page.
        /// </summary>
        int GetPageforPosition(Vector3 pos)
        {
            for (int i = 0; i < _positions.Count; i++)
            {
                if (_positions[i] == pos)
                {
                    return i;
                }
            }

            return 0;
        }


        public void OnBeginDrag(PointerEventData eventData)
        {
            // Starts the frame count that OnEndDrag compares with _fastSwipeTarget.
            _fastSwipeCounter = 0;
            _fastSwipeTimer = true;
            
           
            // Syncs the page with where the content sits before the drag moves it.
            _currentScreen = CurrentScreen();
            
            // The first touch, or the mouse when there is no touch.
            toucPosBegin = Input.touches.Length > 0 ? Input.touches[0].position.x : Input.mousePosition.x;


        }

       
        public void OnEndDrag(PointerEventData eventData)
        {
            float dragDirection = 0;
          
            // Handle fast swipe
            if (UseFastSwipe)
            {
                _startDrag = true;
                fastSwipe = false;
                _fastSwipeTimer = false;
                // Past the frame limit the pixel test is skipped, so fastSwipe stays false and the
                // snap-to-nearest branch runs.
                if (_fastSwipeCounter <= _fastSwipeTarget)
                {
                    touchPosEnd = Input.touches.Length > 0 ? Input.touches[0].position.x : Input.mousePosition.x;
                    
                    // Positive when the pointer moved left and negative when it moved right. The
                    // C# remainder keeps the sign, so -3150 becomes -150 and still points right.
                    dragDirection = (toucPosBegin - touchPosEnd);
                    dragDirection %= 3000;
                    
                    // A 150 px drag passes. Drags of 90 or 250 px fail, and so do exactly 100 and
                    // 200, because both tests are strict.
                    if (Mathf.Abs(dragDirection) > FastSwipeThresholdMin && Mathf.Abs(dragDirection) < FastSwipeThresholdMax)
                    {
                        fastSwipe = true;
                    }
                    else if (dragDirection < FastSwipeThresholdMin)
                    {
                    }
                }
            
            if (fastSwipe && _positions.Count > 0)
                {
                    // A rightward drag goes to the next index, clamped at the last page.
                    if (dragDirection < 0)
                    {
                        _lerp = true;
                        if (_currentScreen >= (_positions.Count - 1))
                        {
                            _currentScreen = (_positions.Count - 1);
                        }
                        else
                        {
                            _currentScreen++;
                        }
                        _lerp_target = _positions[_currentScreen];
                    }
                    else if (dragDirection > 0)
                    {
                        
                        // A leftward drag goes to the previous index, clamped at 0.
                        _lerp = true;
                        if (_currentScreen == 0)
                        {
                            _currentScreen = 0;
                        }
                        else
                        {
                            _currentScreen--;
                        }
                        _lerp_target = _positions[_currentScreen];
                    }
                }
                else
                {
                    // Not a fast swipe: ease to the page position nearest the content and take its
                    // index.
                    _startDrag = true;
                    _lerp = true;
                    _lerp_target =
                        FindClosestFrom(_screensContainer.localPosition, _positions);
                    _currentScreen = GetPageforPosition(_lerp_target);
                    
                }
            }
            else
            {
                // With fast swipe off, every drag snaps to the nearest page, with no frame or
                // pixel checks.
                _startDrag = true;
                _lerp = true;
                _lerp_target =
                    FindClosestFrom(_screensContainer.localPosition, _positions);
                _currentScreen = GetPageforPosition(_lerp_target);
            }
            
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Stops any running ease on each drag event, so Update doesn't pull the content while
            // the ScrollRect moves it.
            _lerp = false;
            
            // True only for the first drag event after a drag end or at startup, so OnBeginDrag
            // runs once more per gesture and resets the frame count and start x.
            if (_startDrag)
            { 
                OnBeginDrag(eventData);
                _startDrag = false;
            }
        }
    }
}
