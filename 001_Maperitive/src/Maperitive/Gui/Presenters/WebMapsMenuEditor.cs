/*
 * Fills the "WebMaps" application menu with one numbered item for each web map provider the
 * factory lists. Each item's caption is its number plus the provider's display name, and its
 * command adds that provider's web map by id. The menu is updated once, after all items have been
 * added.
 */
using Karta.DataSources.WebMaps;
using Deska.Texo.Menus;
using System.Globalization;

namespace Maperitive.Gui.Presenters
{
    public class WebMapsMenuEditor : IApplicationMenuEditor
    {
        private readonly IWebMapProviderFactory webMapProviderFactory;


        public WebMapsMenuEditor(IWebMapProviderFactory webMapProviderFactory)
        {
            this.webMapProviderFactory = webMapProviderFactory;
        }


        #region IApplicationMenuEditor Members

        public void PerformInitialMenuEditing(IApplicationMenuController menuController)
        {
            // All provider items go into a single group of the "WebMaps" menu list.
            MenuGroupBuilder groupBuilder = menuController.GetMenuListItemBuilder("WebMaps").Group();

            int itemCount = 0;
            foreach (string providerId in this.webMapProviderFactory.ListMapProviders())
            {
                // A provider is created only to read its display name and is handed back to the
                // factory straight away.
                IWebMapProvider provider = this.webMapProviderFactory.CreateWebMapProvider(providerId);
                string caption = provider.WebMapProviderName;
                this.webMapProviderFactory.DestroyWebMapProvider(provider);

                // Numbering starts at 1; for example, the second provider, named "Example Maps"
                // with id "example", gives the caption "2 Example Maps" and the command
                // add-web-map provider="example".
                string captionWithNumber = string.Format(CultureInfo.InvariantCulture, "{0} {1}", (itemCount + 1), caption);
                // The provider id is wrapped in double quotes inside the command.
                string command = string.Format(CultureInfo.InvariantCulture, "{0} provider=\"{1}\"", "add-web-map", providerId);
                groupBuilder.Item(captionWithNumber, command);
                itemCount++;
            }

            // The menu is refreshed once, after the loop, and not after each added item.
            menuController.UpdateMenu("WebMaps");
        }

        #endregion
    }
}
