using System;
using System.Diagnostics.CodeAnalysis;
using Deska.Infrastructure;
using Deska.Mvp;
using Deska.Texo;


namespace Maperitive.Gui.Views
{
	/// <summary>
	/// View managing a message text box.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class TextDocumentView: DockableViewBase, ITextDocumentView
	{
		/// <summary>
		/// Action that is called to customize the text box (possibly changing its foreground and background colors).
		/// </summary>
		private Action<ITextBox> customizationAction;

		private readonly ITexoFactoryOfFactories texoFactoryOfFactories;

		private readonly ITexoFactory texoFactory;

		private ITextBox textBox;

		private ITexoPanel contentPanel;


		/// <summary>
		/// Creates a text box view.
		/// </summary>
		/// <param name="texoFactoryOfFactories"></param>
		/// <param name="texoFactory"></param>
		public TextDocumentView(ITexoFactoryOfFactories texoFactoryOfFactories, ITexoFactory texoFactory)
		{
			this.texoFactoryOfFactories = texoFactoryOfFactories;
			this.texoFactory = texoFactory;
		}


		/// <summary>
		/// This is null until Build has run.
		/// </summary>
		public ITextBox TextBox => textBox;


		public override void Build(IDockablePanel container)
		{
			base.Build(container);

			contentPanel = container.PrepareContentPanel(this, string.Empty, true);
			contentPanel.ElementPadding = new Padding(4, 4, 4, 0);
			textBox = texoFactory.CreateTextBox();
			textBox.IsFluid = true;
			textBox.Multiline = true;
			textBox.ReadOnly = true;
			// The defaults are set before the customization action runs, so the action can
			// override any of them.
			textBox.ScrollBars = true;

			// The action is applied only here, so setting it after Build leaves the existing text
			// box unchanged.
			if (customizationAction != null)
			{
				customizationAction(textBox);
			}
			texoFactoryOfFactories.GetTexoLayout(contentPanel).VerticalPanels(textBox);
		}


		/// <param name="action"></param>
		public void SetTextBoxCustomizationAction(Action<ITextBox> action)
		{
			this.customizationAction = action;
		}


		/// <param name="title"></param>
		/// <param name="text"></param>
		public void SetDocumentTitleAndText(string title, string text)
		{
			this.ContainerPanel.SetContentPanelTitle(this, title);

			// Before Build the title is still set, but the text is dropped.
			if (this.textBox != null)
			{
				this.textBox.Text = text;
			}
		}


		protected override void DisposeOfManagedResources()
		{
			base.DisposeOfManagedResources();

			// The panel is null when Build never ran.
			if (contentPanel != null)
			{
				this.contentPanel.Dispose();
			}
		}
	}
}
