/*
 * Shows news items one at a time in a dockable window whose layout settings use the
 * "gui.layout.news." prefix. PublishNews replaces the stored list, orders it so unread items come
 * first, resets the cursor to the first item and shows it. ShowCurrentItem renders that item, or a
 * no-new-news message when the item is already read and old news is not being shown. It then sets
 * the navigation buttons from the cursor position.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Deska.Mvp;
using Maperitive.Gui.Models;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Presenters
{
    public class NewsPresenter : DockablePresenterBase<INewsView>
    {
        public const string LayoutSettingsPrefix = "gui.layout.news.";
        /// <summary>
        /// Index into newsItems of the item on display.
        /// </summary>
        private int itemsCursor = 0;
        /// <summary>
        /// When false, a read item at the cursor is replaced by the no-new-news message instead of
        /// its content.
        /// </summary>
        private bool showOldNews = false;

        private List<NewsItem> newsItems = new List<NewsItem>();
        #region Constructor

        public NewsPresenter(INewsView view)
            : base(view, LayoutSettingsPrefix, "News", false)
        {
        }

        #endregion

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "newsItem"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public void AddNewsItem(NewsItem newsItem)
        {
            throw new NotImplementedException();
        }

        #region Public Methods

        public void PublishNews(IList<NewsItem> newsItems)
        {
            // An empty list shows the no-news message and disables both buttons, but it leaves any
            // previously stored items in place.
            if (newsItems.Count == 0)
            {
                View.ShowNoNewsMessage();
                View.SetNavigationButtons(false, false);
            }
            else
            {
                this.newsItems.Clear();
                this.newsItems.AddRange(newsItems);
                // Unread items sort before read ones. Within each group, the lower Priority value
                // comes first, then the earlier Time. For example, unread with priority 2, read
                // with priority 0 and unread with priority 1 sort to unread 1, unread 2, read 0.
                this.newsItems.Sort(delegate(NewsItem a, NewsItem b)
                {
                    if (a.IsRead && (b.IsRead == false))
                    {
                        return 1;
                    }
                    if ((a.IsRead == false) && b.IsRead)
                    {
                        return -1;
                    }
                    int sortVal = a.Priority.CompareTo(b.Priority);
                    if (sortVal != 0)
                    {
                        return sortVal;
                    }
                    return a.Time.CompareTo(b.Time);
                });

                itemsCursor = 0;
                showOldNews = false;
                ShowCurrentItem();
            }
        }

        #endregion

        protected override void FillDefaultWindowLayout(out int? x, out int? y, out int? width, out int? height)
        {
            // The default window is 400 by 500 at x = 20, with y offset by the system menu and
            // caption heights plus 10 so it starts below them.
            width = 400;
            height = 500;
            x = 20;
            y = SystemInformation.MenuHeight + SystemInformation.CaptionHeight + 10;
        }

        #region Private methods

        private void ShowCurrentItem()
        {
            NewsItem item = newsItems[itemsCursor];
            // Because unread items sort first, a read item at index 0 means every published item
            // is read.
            if (item.IsRead == true)
            {
                if (showOldNews == false)
                {
                    View.ShowNoNewNewsMessage();
                }
                else
                {
                    View.SetNewsContent(item.Title, item.Text, item.Time);
                }
            }
            else
            {
                View.SetNewsContent(item.Title, item.Text, item.Time);
            }
            // Previous is enabled past the first item and Next before the last one; three items
            // with the cursor at 0 give (false, true).
            View.SetNavigationButtons(itemsCursor > 0, itemsCursor < newsItems.Count - 1);
        }

        #endregion
    }
}
