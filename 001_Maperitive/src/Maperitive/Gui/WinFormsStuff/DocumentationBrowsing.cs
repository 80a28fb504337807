// Opening pages of the documentation (the "Docs" folder of the program): in the system's browser or in a document tab.
using System;
using System.IO;
using Brejc.Common.FileSystem;
using Brejc.Common.Misc;
using Deska.Mvp;
using log4net;
using Maperitive.Gui.Models;
using Maperitive.Gui.Presenters;
using Maperitive.Gui.Views;
using Maperitive.Services;
using TreasureChest;

namespace Maperitive.Gui.WinFormsStuff
{
    public static class DocumentationLocation
    {
        public static Uri GetPageUri(IApplicationInfo applicationInfo, string pageUrl)
        {
            return new Uri(Path.Combine(applicationInfo.GetAppDirectoryPath("Docs"), pageUrl.Replace('/', Path.DirectorySeparatorChar)));
        }
    }

    public class ExternalDocumentationBrowsing : IDocumentationBrowsing
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ExternalDocumentationBrowsing));
        private readonly IApplicationInfo applicationInfo;
        private readonly IProgramRunner programRunner;

        public ExternalDocumentationBrowsing(IApplicationInfo applicationInfo, IProgramRunner programRunner)
        {
            this.applicationInfo = applicationInfo;
            this.programRunner = programRunner;
        }

        public void OpenDocPage(string pageUrl, bool openInNewWindow)
        {
            string location = DocumentationLocation.GetPageUri(this.applicationInfo, pageUrl).AbsoluteUri;
            try
            {
                this.programRunner.Launch(location);
            }
            catch (ProgramRunnerException ex)
            {
                // no browser to open the page with: the program goes on without it
                log.Warn("Could not open the documentation page " + location, ex);
            }
        }
    }

    /// <summary>Opens the page in a document tab, or (not in a new window) in the Assistant's browser.</summary>
    public class EmbeddedDocumentationBrowsing : IDocumentationBrowsing
    {
        private readonly IApplicationInfo applicationInfo;
        private readonly IViewsManager viewsManager;
        private readonly IChest chest;

        public EmbeddedDocumentationBrowsing(IApplicationInfo applicationInfo, IViewsManager viewsManager, IChest chest)
        {
            this.applicationInfo = applicationInfo;
            this.viewsManager = viewsManager;
            this.chest = chest;
        }

        public void OpenDocPage(string pageUrl, bool openInNewWindow)
        {
            Uri location = DocumentationLocation.GetPageUri(this.applicationInfo, pageUrl);
            if (!openInNewWindow)
            {
                // the Assistant's view is fetched when a page opens in it: the Assistant itself takes this service
                using (Lease<IAssistantView> assistant = this.chest.Fetch<IAssistantView>())
                {
                    assistant.Instance.WebBrowser.NavigateTo(location);
                }

                return;
            }

            this.viewsManager.ShowDocument<HtmlDocumentPresenter>(new HtmlDocument("Documentation", location));
        }
    }
}
