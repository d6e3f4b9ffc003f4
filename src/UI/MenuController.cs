using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A stack of menu pages: only the top page shows. Pushing a page hides the one below it; popping
    /// closes the top page and shows the one below again.
    /// </summary>
    public class MenuController : MonoBehaviour
    {
        private readonly List<Page> _stack = new List<Page>();

        private Page Top => _stack.Count > 0 ? _stack[_stack.Count - 1] : null;

        /// <summary>Closes every page and shows <paramref name="page"/> alone.</summary>
        public void Show(Page page)
        {
            while (_stack.Count > 0)
            {
                PopTop(true);
            }

            Push(page);
        }

        public void Push(Page page)
        {
            if (page == Top)
            {
                return;
            }

            if (Top != null)
            {
                Top.CloseInstant();
            }

            _stack.Remove(page);
            _stack.Add(page);
            page.Open();
        }

        /// <summary>Closes the top page; the page below it shows again. The last page is never popped.</summary>
        public void Pop()
        {
            if (_stack.Count < 2)
            {
                return;
            }

            PopTop(false);
            Top.Open();
        }

        /// <summary>
        /// Closes the pages above <paramref name="page"/> (the stack is reset to it when it is not on it),
        /// then pushes <paramref name="push"/>.
        /// </summary>
        public void PopToPageAndPush(Page page, Page push, bool instant)
        {
            if (!_stack.Contains(page))
            {
                Show(page);
            }
            else
            {
                while (Top != page)
                {
                    PopTop(instant);
                }
            }

            Push(push);
        }

        private void PopTop(bool instant)
        {
            Page top = Top;
            _stack.RemoveAt(_stack.Count - 1);

            if (instant)
            {
                top.CloseInstant();
            }
            else
            {
                top.Close();
            }
        }
    }
}
