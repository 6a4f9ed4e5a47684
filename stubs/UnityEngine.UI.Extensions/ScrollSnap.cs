// Stand-in for the UI Extensions' ScrollSnap: pages the ScrollRect on its object, one page per active child of the
// content (left to right, or top to bottom); ChangePage glides to a page, a released drag settles on the nearest page,
// and moving to another page raises onPageChange and plays the woosh.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum ScrollDirection { Horizontal, Vertical }

        [Serializable]
        public class PageSnapChange : UnityEvent<int>
        {
        }

        public ScrollDirection direction = ScrollDirection.Horizontal;
        public Button nextButton;
        public Button prevButton;
        public int itemsVisibleAtOnce = 1;
        public bool autoLerpOnEndDrag = true;
        public float lerpSpeed = 7.5f;
        public PageSnapChange onPageChange = new PageSnapChange();

        ScrollRect scroll;
        int target;
        bool lerp, hold;

        ScrollRect Scroll => scroll != null ? scroll : scroll = GetComponent<ScrollRect>();
        bool Horizontal => direction == ScrollDirection.Horizontal;

        int PageCount
        {
            get
            {
                RectTransform content = Scroll.content;
                int n = 0;
                for (int i = 0; content != null && i < content.childCount; i++)
                {
                    n += content.GetChild(i).gameObject.activeSelf ? 1 : 0;
                }
                return Mathf.Max(1, n - Mathf.Max(1, itemsVisibleAtOnce) + 1);
            }
        }

        // Along the pages: 0 at the first, 1 at the last.
        float Position
        {
            get => Horizontal ? Scroll.horizontalNormalizedPosition : 1f - Scroll.verticalNormalizedPosition;
            set
            {
                if (Horizontal)
                {
                    Scroll.horizontalNormalizedPosition = value;
                }
                else
                {
                    Scroll.verticalNormalizedPosition = 1f - value;
                }
            }
        }

        float PagePosition(int page) => PageCount > 1 ? page / (float)(PageCount - 1) : 0f;

        void Start()
        {
            nextButton?.onClick.AddListener(NextScreen);
            prevButton?.onClick.AddListener(PreviousScreen);
        }

        public int CurrentPage() => Mathf.Clamp(Mathf.RoundToInt(Position * (PageCount - 1)), 0, PageCount - 1);

        public void ChangePage(int page)
        {
            page = Mathf.Clamp(page, 0, PageCount - 1);
            if (page != target)
            {
                target = page;
                PlayWoosh();
                onPageChange.Invoke(page);
            }
            lerp = true;
            hold = false;
            Scroll.StopMovement();
        }

        // Puts the content on the target page at once, and keeps it there (while its layout settles) until a drag
        // or another page change.
        public void ResetPage()
        {
            hold = true;
            lerp = false;
            Update();
        }

        public void SetLerp(bool value) => lerp = value;
        public void StartScreenChange() => lerp = hold = false;
        public void NextScreen() => ChangePage(CurrentPage() + 1);
        public void PreviousScreen() => ChangePage(CurrentPage() - 1);

        protected virtual void PlayWoosh()
        {
        }

        void Update()
        {
            if (!lerp && !hold)
            {
                return;
            }
            float goal = PagePosition(target);
            Position = hold ? goal : Mathf.Lerp(Position, goal, Time.unscaledDeltaTime * lerpSpeed);
            if (lerp && Mathf.Abs(goal - Position) < 0.001f)
            {
                Position = goal;
                lerp = false;
            }
            Scroll.StopMovement();
        }

        public void OnBeginDrag(PointerEventData eventData) => StartScreenChange();

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (autoLerpOnEndDrag)
            {
                ChangePage(CurrentPage());
            }
        }
    }
}
