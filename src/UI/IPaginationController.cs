using System;

namespace UI
{
    /// <summary>
    /// Something shown a page at a time, that a page widget can drive.
    /// </summary>
    public interface IPaginationController
    {
        /// <summary>
        /// Index of the page shown, starting at 0.
        /// </summary>
        int CurrentPage { get; }

        int TotalPages { get; }

        event Action OnPageChanged;

        void NextPage();

        void PreviousPage();
    }
}
