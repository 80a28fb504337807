/*
 * Builds the command console pane: a read-only rich-text log above a bottom prompt row holding a
 * label, an input box and an abort button. Key and focus activity in the prompt becomes events for
 * a listener (submit, clear, history up and down, typed characters, focus changes). Write accepts
 * task output from any thread, splits it into lines and posts trimming, coloring, appending and
 * scrolling to the sync context in that order. Generic GUI events for the application menu disable
 * the prompt while the menu is open. Build must run before any member that touches the prompt or
 * the log box.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Brejc.Common;
using Brejc.Common.Events;
using Brejc.Common.Tasks;
using Deska.EventHandling;
using Deska.FluentWindows;
using Deska.Infrastructure;
using Deska.Mvp;
using Deska.Texo;
using Deska.Theming;
using Deska.Texo.WinForms;
using log4net;
using Maperitive.Gui.Models;

namespace Maperitive.Gui.Views
{
    [SuppressMessage(
        "Microsoft.Design",
        "CA1063:ImplementIDisposableCorrectly")]
    public class CommanderView :
        DockableViewBase,
        ICommanderView,
        ICommandLog,
        IListener<GenericGuiEvent>
    {
        private readonly ITexoFactoryOfFactories texoFactoryOfFactories;
        private readonly IThemeProvider themeProvider;
        private readonly ISyncContext syncContext;
        /// <summary>
        /// Cap on the number of lines kept in the log box; older lines are removed from the top
        /// before new ones are appended.
        /// </summary>
        private const int MaxLogLines = 500;
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Separate named logger that receives every written line, without indentation, at debug
        /// level.
        /// </summary>
        private static readonly ILog commanderLog = LogManager.GetLogger("CommanderLog");
        private ButtonBuilder abortButtonBuilder;
        /// <summary>
        /// Normal and gray text colors come from system known colors, so they follow the Windows
        /// color scheme.
        /// </summary>
        private Color normalColor;
        private Color grayColor;
        private LabelBuilder commandPromptLabelBuilder;
        /// <summary>
        /// Set when focus reached the prompt through an Enter key press, so that this Enter's
        /// key-up is not taken as a command submission.
        /// </summary>
        private bool promptShouldIgnoreEnter;
        private TextBox promptTextBox;
        private RichTextBox textBoxLog;

        public CommanderView(ITexoFactoryOfFactories texoFactoryOfFactories, IThemeProvider themeProvider, ISyncContext syncContext)
        {
            this.texoFactoryOfFactories = texoFactoryOfFactories;
            this.themeProvider = themeProvider;
            this.syncContext = syncContext;
            this.normalColor = Color.FromKnownColor(KnownColor.WindowText);
            this.grayColor = Color.FromKnownColor(KnownColor.GrayText);
        }

        public event EventHandler AbortTaskButtonClicked;

        public event EventHandler CommandClear;

        public event EventHandler<CommandEventArgs> CommandEntered;

        public event EventHandler CommandMemoryMoveToPrevious;

        public event EventHandler CommandMemoryMoveToNext;

        public event EventHandler<KeyPressedEventArgs> CommandTextTyped;

        public event EventHandler PromptFocused;

        public event EventHandler PromptLostFocus;

        public string CommandText
        {
            get
            {
                return this.promptTextBox.Text;
            }
        }

        public bool IsCommandPromptInFocus
        {
            get
            {
                return this.promptTextBox.Focused;
            }
        }

        public override void Build(IDockablePanel container)
        {
            base.Build(container);

            Theme theme = this.themeProvider.Theme;

            // The content panel is cast to the WinForms type because the builders below work on
            // raw Windows Forms controls.
            WinFormsPanel contentPanel = (WinFormsPanel)container.PrepareContentPanel(this, "Commander", false);
            ITexoLayout layout = this.texoFactoryOfFactories.GetTexoLayout(contentPanel);

            this.textBoxLog = new RichTextBoxBuilder(new RichTextBox())
                .Multiline()
                .ReadOnly(true)
                .ScrollBars(RichTextBoxScrollBars.Both)
                .Font(theme.FixedFontFamilyName, theme.FixedFontSizeSmall)
                .Control;
            this.textBoxLog.Name = "TextBoxCommandLog";

            WinFormsCustomControl textBoxLogCustomControl = new WinFormsCustomControl(this.textBoxLog, true);

            // Prompt row docked to the bottom; GrowOnly lets it grow to fit its children but never
            // shrink.
            PanelBuilder panelBuilder =
                new PanelBuilder(contentPanel.Control)
                .AddPanel("CommandPromptPanel", DockStyle.Bottom)
                .AutoSize(AutoSizeMode.GrowOnly);
            // The input box fills the space left between the label docked left and the button
            // docked right.
            this.promptTextBox = panelBuilder
                .AddTextBox("CommandPrompt")
                .Dock(DockStyle.Fill)
                .Font(theme.FixedFontFamilyName, 11)
                .OnEnter(this.TextBoxPrompt_Enter)
                .OnKeyDown(this.TextBoxPrompt_KeyDown)
                .OnKeyPress(this.TextBoxPrompt_KeyPress)
                .OnKeyUp(this.TextBoxPrompt_KeyUp)
                .OnLeave(this.TextBoxPrompt_Leave)
                .Control;
            this.commandPromptLabelBuilder = panelBuilder
                .AddLabel("Command prompt: ")
                .Padding(5, theme.ComboBoxLabelTopPadding, 0, 0)
                .Font(theme.MainFontFamilyName, theme.MainFontSizeSmaller)
                .Dock(DockStyle.Left);
            if (log.IsDebugEnabled)
            {
                log.DebugFormat("Setting command prompt label font to {0}/{1}", theme.MainFontFamilyName, theme.MainFontSizeSmaller);
            }

            // The abort button starts disabled and is enabled again only in EnterModalMode.
            this.abortButtonBuilder = panelBuilder
                .AddButton("Abort", "Abort task", AbortTaskClick)
                .Padding(5, 0, 5, 0)
                .Margin(5, 0, 5, 0)
                .Font(theme.MainFontFamilyName, theme.MainFontSizeSmaller)
                .AutoSize(true)
                .Dock(DockStyle.Right)
                .Disable();

            // The minimum height is the taller of the input box and the button, so neither is
            // clipped; the width of 20 is only a floor.
            int promptBoxHeight = Math.Max(this.promptTextBox.Height, this.abortButtonBuilder.Height);
            panelBuilder.Control.MinimumSize = new Size(20, promptBoxHeight);

            WinFormsPanel promptPanel = new WinFormsPanel(panelBuilder.Control);
            // Stacks the log above the prompt row.
            layout.VerticalPanels(textBoxLogCustomControl, promptPanel);
        }

        /// <summary>
        /// Passing true makes the next Enter key-up only clear the flag instead of raising
        /// CommandEntered.
        /// </summary>
        public void FocusOnCommandPrompt(bool focusAchievedByPressingEnter)
        {
            this.promptShouldIgnoreEnter = focusAchievedByPressingEnter;
            this.promptTextBox.Focus();
        }

        /// <summary>
        /// Disabling the button keeps further clicks from raising AbortTaskButtonClicked while the
        /// abort is under way.
        /// </summary>
        public void IndicateTaskIsAborting()
        {
            this.abortButtonBuilder.Text("Aborting...").Disable();
        }

        public void SelectAllCommandText()
        {
            this.promptTextBox.SelectAll();
        }

        public void SetCommandPromptBoxColor(string color)
        {
            this.promptTextBox.BackColor = Color.FromName(color);
        }

        /// <summary>
        /// The caret moves to the end with nothing selected, so typing after a recalled command
        /// appends to it rather than replacing it.
        /// </summary>
        public void SetCommandText(string value)
        {
            this.promptTextBox.Text = value;
            this.promptTextBox.SelectionStart = this.promptTextBox.Text.Length;
            this.promptTextBox.SelectionLength = 0;
        }

        /// <summary>
        /// While the application menu is open, the prompt and its label are disabled; other event
        /// types are ignored.
        /// </summary>
        public void HandleEvent(GenericGuiEvent message)
        {
            switch (message.EventType)
            {
                case GenericGuiEventType.ApplicationMenuOpened:
                    this.EnterModalMode();
                    break;
                case GenericGuiEventType.ApplicationMenuClosed:
                    this.ExitModalMode();
                    break;
            }
        }

        /// <summary>
        /// Logs the message at info level first, even when the log box is absent or disposed. Each
        /// line is then indented by three spaces per level (indent 2 gives six spaces) and appended
        /// in the color chosen for its verbosity level.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "indent*3")]
        public void Write(int indent, TaskReportVerbosityLevel level, string message)
        {
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("{0}: {1}", level, message);
            }
            if (this.textBoxLog == null || this.textBoxLog.IsDisposed)
            {
                return;
            }
            
            // Levels not listed below keep the normal color.
            Color textColor = this.normalColor;
            switch (level)
            {
                case TaskReportVerbosityLevel.None:
                    textColor = this.grayColor;
                    break;
                case TaskReportVerbosityLevel.Info:
                    textColor = this.normalColor;
                    break;
                case TaskReportVerbosityLevel.Output:
                    textColor = Color.Black;
                    break;
                case TaskReportVerbosityLevel.Error:
                    textColor = Color.Red;
                    break;
            }

            // StringSplitOptions.None keeps empty entries, so "a" + NewLine + "b" gives two lines,
            // and a trailing NewLine adds an extra empty line.
            string[] lines = message.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            // All UI work is posted to the sync context so that Write can be called from task
            // threads. The posts run in order, so trimming and setting the color happen before any
            // line is appended. IsDisposed is checked inside the posted actions because the box
            // may be closed between posting and running.
            this.syncContext.Post(() =>
            {
                this.EnsureLogBoxDoesNotExceedMaxLines(lines.Length);
                if (!this.textBoxLog.IsDisposed)
                {
                    // Sets the color used for the text appended by the actions posted next, so all
                    // lines of one message share a color.
                    this.textBoxLog.SelectionColor = textColor;
                }
            });
            
            foreach (string line in lines)
            {
                // The string is built here, inside the loop, so each posted action captures its
                // own finalLine value.
                string finalLine = new string(' ', indent * 3) + line + Environment.NewLine;

                this.syncContext.Post(() =>
                {
                    if (!this.textBoxLog.IsDisposed)
                    {
                        this.textBoxLog.AppendText(finalLine);
                    }
                });

                commanderLog.Debug(line);
            }

            // Scrolling to the caret keeps the newest output in view.
            this.syncContext.Post(() =>
            {
                if (!this.textBoxLog.IsDisposed)
                {
                    this.textBoxLog.ScrollToCaret();
                }
            });
        }

        /// <summary>
        /// Formats with the invariant culture, so numbers look the same whatever the user's
        /// regional settings.
        /// </summary>
        public void Write(int indent, TaskReportVerbosityLevel level, string messageFormat, params object[] args)
        {
            string message = String.Format(CultureInfo.InvariantCulture, messageFormat, args);
            this.Write(indent, level, message);
        }

        private void TextBoxPrompt_Enter(object sender, EventArgs e)
        {
            if (this.PromptFocused != null)
            {
                this.PromptFocused(this, null);
            }
        }

        /// <summary>
        /// The key press for Return is suppressed here so the text box does not act on it, and
        /// submission happens in the key-up handler. Up and Down step through the command memory
        /// and are suppressed so the caret does not move.
        /// </summary>
        private void TextBoxPrompt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
            }
            switch (e.KeyCode)
            {
                case Keys.Up:
                    if (this.CommandMemoryMoveToPrevious != null)
                    {
                        this.CommandMemoryMoveToPrevious(this, null);
                    }
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Down:
                    if (this.CommandMemoryMoveToNext != null)
                    {
                        this.CommandMemoryMoveToNext(this, null);
                    }
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        /// <summary>
        /// A subscriber can set Handled on the arguments to stop the typed character from reaching
        /// the box.
        /// </summary>
        private void TextBoxPrompt_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.CommandTextTyped != null)
            {
                KeyPressedEventArgs args = new KeyPressedEventArgs(e.KeyChar);
                this.CommandTextTyped(this, args);
                e.Handled = args.Handled;
            }
        }

        /// <summary>
        /// Both flags start as true and are cleared only in the default branch, so Return and
        /// Escape are consumed and every other key passes through unchanged. KeyData includes
        /// modifiers, so Shift+Return goes to the default branch.
        /// </summary>
        private void TextBoxPrompt_KeyUp(object sender, KeyEventArgs e)
        {
            e.SuppressKeyPress = true;
            e.Handled = true;

            switch (e.KeyData)
            {
                case Keys.Return:
                    if (this.promptShouldIgnoreEnter)
                    {
                        this.promptShouldIgnoreEnter = false;
                    }
                    else
                    {
                        if (this.CommandEntered != null)
                        {
                            this.CommandEntered(this, new CommandEventArgs(this.promptTextBox.Text));
                        }
                    }
                    break;
                case Keys.Escape:
                    if (this.CommandClear != null)
                    {
                        this.CommandClear(this, null);
                    }
                    break;
                default:
                    e.Handled = false;
                    e.SuppressKeyPress = false;
                    break;
            }
        }

        private void TextBoxPrompt_Leave(object sender, EventArgs e)
        {
            if (this.PromptLostFocus != null)
            {
                this.PromptLostFocus(this, null);
            }
        }

        private void AbortTaskClick(object sender, EventArgs e)
        {
            if (this.AbortTaskButtonClicked != null)
            {
                this.AbortTaskButtonClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The abort button gets its original caption back and is shown and enabled.
        /// </summary>
        private void EnterModalMode()
        {
            this.promptTextBox.Enabled = false;
            this.commandPromptLabelBuilder.Disable();
            this.abortButtonBuilder.Text("Abort task").Visible().Enable();
        }

        private void ExitModalMode()
        {
            // Hiding the abort button leaves only the label and the input box in the prompt row.
            this.abortButtonBuilder.Hidden();
            this.commandPromptLabelBuilder.Enable();
            this.promptTextBox.Enabled = true;
        }

        /// <summary>
        /// Removes lines from the top until the current lines plus the incoming ones fit in
        /// MaxLogLines. For example, with 498 lines and 5 new ones, three first lines are removed,
        /// leaving 495 + 5 = 500.
        /// </summary>
        private void EnsureLogBoxDoesNotExceedMaxLines(int newLinesCount)
        {
            while (this.textBoxLog.Lines.Length + newLinesCount > MaxLogLines)
            {
                // The start index of the second line equals the length of the first line including
                // its line break. Zero or below means there is no second line, and the loop stops
                // rather than repeating forever.
                int first_line_len = this.textBoxLog.GetFirstCharIndexFromLine(1);
                if (first_line_len <= 0)
                {
                    break;
                }
                this.textBoxLog.Select(0, first_line_len);
                // Replacing the selection with an empty string deletes the first line.
                this.textBoxLog.SelectedText = string.Empty;
            }
        }
    }
}
