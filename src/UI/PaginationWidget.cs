/*
 * Binds previous and next buttons and a page text to the IPaginationController in _controller.
 * Clicks go straight to its page methods, and Refresh re-reads its current and total pages on
 * enable and on every page change. Pages are zero-based in the controller and shown one-based.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Previous / next buttons and a "page/total" text for an IPaginationController.
    /// A button is off when there is no page on its side.
    /// </summary>
    public class PaginationWidget : MonoBehaviour
    {
        [Tooltip("A component implementing IPaginationController.")]
        [SerializeField] private MonoBehaviour _controller;
        [SerializeField] private Button _previousButton;
        [SerializeField] private Button _nextButton;
        [SerializeField] private TMP_Text _pageText;

        /// <summary>
        /// The cast yields null for a component that does not implement the interface, so the
        /// serialized component must implement it.
        /// </summary>
        private IPaginationController Pagination => _controller as IPaginationController;

        private void Awake()
        {
            _previousButton.onClick.AddListener(Pagination.PreviousPage);
            _nextButton.onClick.AddListener(Pagination.NextPage);
        }

        private void OnEnable()
        {
            Pagination.OnPageChanged += Refresh;
            Refresh();
        }

        private void OnDisable()
        {
            Pagination.OnPageChanged -= Refresh;
        }

        private void Refresh()
        {
            IPaginationController pagination = Pagination;
            _previousButton.interactable = pagination.CurrentPage > 0;
            // Example: index 1 of 3 pages shows "2/3" with both buttons enabled. With 0 pages,
            // both buttons are disabled and the text is blank.
            _nextButton.interactable = pagination.CurrentPage < pagination.TotalPages - 1;
            _pageText.text = pagination.TotalPages > 0 ? $"{pagination.CurrentPage + 1}/{pagination.TotalPages}" : string.Empty;
        }
    }
}
