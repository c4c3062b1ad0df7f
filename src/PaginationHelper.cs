using UnityEngine.Localization.Components;

namespace LansaLix
{
    /// <summary>
    /// Pages through a number of items, a page at a time: the buttons step a page left or right,
    /// the label shows "page of pages". A page change is rendered by the owner at its next tick.
    /// </summary>
    public sealed class PaginationHelper
    {
        private readonly GameUIButton leftButton;
        private readonly GameUIButton rightButton;
        private readonly LocalizeStringEvent paginationLocEvent;

        public int ItemsPerPage { get; private set; }
        public int NumItems { get; private set; }
        public int CurrentPage { get; private set; }
        public bool RefreshNextTick { get; set; }

        /// <summary>
        /// At least one page, even with no items.
        /// </summary>
        private int NumPages => System.Math.Max(1, (NumItems + ItemsPerPage - 1) / ItemsPerPage);

        public PaginationHelper(GameUIButton setLeftButton, GameUIButton setRightButton, LocalizeStringEvent setPaginationLocEvent)
        {
            leftButton = setLeftButton;
            rightButton = setRightButton;
            paginationLocEvent = setPaginationLocEvent;
        }

        public void Initialize(int itemsPerPage, int numItems)
        {
            ItemsPerPage = itemsPerPage;
            NumItems = numItems;
        }

        /// <summary>
        /// The page is clamped to the pages there are. force renders the page even when it is
        /// the current one.
        /// </summary>
        public void SetPage(int page, bool force)
        {
            int clampedPage = System.Math.Clamp(page, 0, NumPages - 1);
            if (clampedPage == CurrentPage && !force)
            {
                return;
            }
            CurrentPage = clampedPage;
            RefreshNextTick = true;
            leftButton.SetState(CurrentPage > 0 ? GameUIButton.StateType.Enabled : GameUIButton.StateType.Disabled, false);
            rightButton.SetState(CurrentPage < NumPages - 1 ? GameUIButton.StateType.Enabled : GameUIButton.StateType.Disabled, false);
            paginationLocEvent.SetIntVariable("page", CurrentPage + 1);
            paginationLocEvent.SetIntVariable("pages", NumPages);
        }

        public void PaginateLeft()
        {
            SetPage(CurrentPage - 1, false);
        }

        public void PaginateRight()
        {
            SetPage(CurrentPage + 1, false);
        }
    }
}
