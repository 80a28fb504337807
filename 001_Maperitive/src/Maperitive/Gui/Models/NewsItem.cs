/*
 * Holds a news entry whose title, text and time are fixed at construction, while priority and read
 * state can change later. Priority starts at 0 and IsRead at false until they are set.
 */
using System;

namespace Maperitive.Gui.Models
{
    public class NewsItem
    {
        private string title;
        private string text;
        private int priority;
        private DateTime time;
        private bool isRead;

        public NewsItem(string title, string text, DateTime time)
        {
            this.title = title;
            this.text = text;
            this.time = time;
        }

        public string Title { get { return title; } }

        public string Text { get { return text; } }

        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        public DateTime Time { get { return time; } }

        public bool IsRead
        {
            get { return this.isRead; }
            set { this.isRead = value; }
        }
    }
}
