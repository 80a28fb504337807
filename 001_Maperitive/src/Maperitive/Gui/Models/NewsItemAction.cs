/*
 * Wraps an action title given at construction; the class has no member that reads the title back.
 */
using System.Diagnostics.CodeAnalysis;

namespace Maperitive.Gui.Models
{
    public class NewsItemAction
    {
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private string actionTitle;

        public NewsItemAction(string actionTitle)
        {
            this.actionTitle = actionTitle;
        }
    }
}
