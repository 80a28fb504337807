/*
 * Hosts one web browser that fills a dockable content panel and shows either supplied HTML or a
 * page at a URI, under a given panel title. An optional customization action stored by
 * SetTextBoxCustomizationAction is applied to the browser inside Build, so it must be set first.
 * The SetDocument methods use the browser and the container panel, so Build must have run before
 * they are called.
 */
using Deska.Mvp;
using Deska.Texo;
using Deska.Theming;
using Maperitive.Gui.Models;
using Maperitive.Gui.Presenters;
using Maperitive.Gui.Services;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Maperitive.Gui.Views
{
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class HtmlDocumentView : DockableViewBase, IHtmlDocumentView
	{
		private Action<IWebBrowser> customizationAction;
		private readonly ITexoFactoryOfFactories texoFactoryOfFactories;
		private readonly ITexoFactory texoFactory;
		private IWebBrowser webBrowser;
		private ITexoPanel contentPanel;

		public HtmlDocumentView(ITexoFactoryOfFactories texoFactoryOfFactories, ITexoFactory texoFactory)
		{
			this.texoFactoryOfFactories = texoFactoryOfFactories;
			this.texoFactory = texoFactory;
		}

		public IWebBrowser WebBrowser
		{
			get { return webBrowser; }
		}

		#region IDockableView Members

		public override void Build(IDockablePanel container)
		{
			base.Build(container);
			contentPanel = container.PrepareContentPanel(this, string.Empty);
			contentPanel.ElementPadding = new Padding(4, 4, 4, 0);
			webBrowser = texoFactory.CreateWebBrowser();
			if (customizationAction != null)
			{
				customizationAction(webBrowser);
			}

			texoFactoryOfFactories.GetTexoLayout(contentPanel).VerticalPanels(webBrowser);
		}

		#endregion

		#region IHtmlDocumentView Members

		public void SetTextBoxCustomizationAction(Action<IWebBrowser> action)
		{
			this.customizationAction = action;
		}

		public void SetDocumentTitleAndText(string title, string text)
		{
			ContainerPanel.SetContentPanelTitle(this, title);
			this.webBrowser.Html = text;
		}

		public void SetDocumentTitleAndLocation(string title, Uri location)
		{
			ContainerPanel.SetContentPanelTitle(this, title);
			this.webBrowser.NavigateTo(location);
		}

		#endregion

		/// <summary>
		/// The content panel is released after the base class's managed cleanup. It stays null if
		/// Build never ran, hence the check.
		/// </summary>
		protected override void DisposeOfManagedResources()
		{
			base.DisposeOfManagedResources();
			if (contentPanel != null)
			{
				contentPanel.Dispose();
			}
		}
	}
}
