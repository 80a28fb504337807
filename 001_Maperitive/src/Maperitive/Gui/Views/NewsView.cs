/*
 * Builds a dockable news panel: a read-only multi-line text box showing fixed text, above a button
 * group holding update, remind-later, previous and next buttons. Each button comes from
 * CreateButton with the theme's button font and a right margin chosen per button, and each is kept
 * in a field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Deska.Mvp;
using Deska.Texo;
using Deska.Theming;
using Brejc.Common.FileSystem;

namespace Maperitive.Gui.Views
{
	public class NewsView : DockableViewBase, INewsView
	{
		private readonly ITexoFactoryOfFactories texoFactoryOfFactories;
		private readonly ITexoFactory texoFactory;
		private readonly IThemeProvider themeProvider;
		private IButton updateButton;
		private IButton laterButton;
		private IButton nextButton;
		private IButton prevButton;
		private IButtonGroupPanel navigationPanel;

		public NewsView(ITexoFactoryOfFactories texoFactoryOfFactories, ITexoFactory texoFactory, IThemeProvider themeProvider)
		{
			this.texoFactoryOfFactories = texoFactoryOfFactories;
			this.texoFactory = texoFactory;
			this.themeProvider = themeProvider;
		}

		#region INewsView Members

		public void SetNewsContent(string title, string text, DateTime newsTime)
		{
			throw new NotImplementedException();
		}

		public void SetNavigationButtons(bool prevEnabled, bool nextEnabled)
		{
			throw new NotImplementedException();
		}

		public void ShowNoNewsMessage()
		{
			throw new NotImplementedException();
		}

		public void ShowNoNewNewsMessage()
		{
			throw new NotImplementedException();
		}

		#endregion

		#region IDockableView Members

		public override void Build(IDockablePanel container)
		{
			base.Build(container);
			Theme theme = this.themeProvider.Theme;
			ITexoPanel panel = container.PrepareContentPanel(this, "Maperitive News");
			ITextBox textBox = texoFactory.CreateTextBox();
			textBox.ReadOnly = true;
			textBox.IsFluid = true;
			textBox.Multiline = true;
			textBox.Text = "New Maperitive Release";
			this.navigationPanel = this.texoFactory.CreateButtonGroupPanel();
			// The group gets no left padding, the theme's horizontal padding on the right, and its
			// vertical padding above and below.
			this.navigationPanel.ElementPadding = new Padding(0, theme.ButtonGroupPaddingVertical, theme.ButtonGroupPaddingHorizontal, theme.ButtonGroupPaddingVertical);
			// Right margins differ per button: with a horizontal padding of 6, update and later
			// get 12, previous gets 3 and next gets 6.
			updateButton = CreateButton(theme, "Update app", true, theme.ButtonGroupPaddingHorizontal * 2);
			laterButton = CreateButton(theme, "Remind me later", true, theme.ButtonGroupPaddingHorizontal * 2);
			prevButton = CreateButton(theme, "<<", true, theme.ButtonGroupPaddingHorizontal / 2);
			nextButton = CreateButton(theme, ">>", true, theme.ButtonGroupPaddingHorizontal);
			// Elements are added in the order next, previous, later, update. Their arrangement on
			// screen depends on how the button group places them.
			this.navigationPanel.AddElement(nextButton);
			this.navigationPanel.AddElement(prevButton);
			this.navigationPanel.AddElement(this.laterButton);
			this.navigationPanel.AddElement(this.updateButton);
			texoFactoryOfFactories.GetTexoLayout(panel).VerticalPanels(textBox, this.navigationPanel);
		}

		#endregion

		/// <summary>
		/// Only the right margin is set. autoShrink goes straight to SetAutoSize, and every call in
		/// Build passes true.
		/// </summary>
		private IButton CreateButton(Theme theme, string title, bool autoShrink, int rightPadding)
		{
			IButton button = texoFactory.CreateButton();
			button.Title = title;
			button.SetAutoSize(autoShrink);
			button.SetFont(theme.ButtonFontFamilyName, theme.ButtonFontSize, false);
			button.ElementMargin = new Padding(0, 0, rightPadding, 0);
			return button;
		}
	}
}
