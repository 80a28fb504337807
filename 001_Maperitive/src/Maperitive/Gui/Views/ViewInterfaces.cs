// The views of Maperitive's screens, docked panels, documents and dialogs (members as their presenters use them).
using System;
using System.Collections.Generic;
using Brejc.Common.Events;
using Brejc.Common.Parsing;
using Brejc.Common.Tasks;
using Deska.EventHandling;
using Deska.Mvp;
using Deska.Texo;
using Karta;
using Maperitive.Gui.Models;
using Maperitive.Gui.Views.Notices;
using Maperitive.Updating;

namespace Maperitive.Gui.Views
{
    /// <summary>
    /// Only CommandEntered and CommandTextTyped carry data; the other events carry plain EventArgs,
    /// so a handler reads the state through CommandText and IsCommandPromptInFocus.
    /// </summary>
    public interface ICommanderView : IDockableView
    {
        event EventHandler AbortTaskButtonClicked;

        event EventHandler CommandClear;

        event EventHandler<CommandEventArgs> CommandEntered;

        event EventHandler CommandMemoryMoveToPrevious;

        event EventHandler CommandMemoryMoveToNext;

        event EventHandler<KeyPressedEventArgs> CommandTextTyped;

        event EventHandler PromptFocused;

        event EventHandler PromptLostFocus;

        string CommandText { get; }

        bool IsCommandPromptInFocus { get; }

        void FocusOnCommandPrompt(bool focusAchievedByPressingEnter);

        void IndicateTaskIsAborting();

        void SelectAllCommandText();

        void SetCommandPromptBoxColor(string color);

        void SetCommandText(string value);
    }

    /// <summary>
    /// FilesDragAndDrop hands over the dropped names as an IList&lt;string&gt; wrapped in
    /// EventArgs&lt;T&gt;.
    /// </summary>
    public interface IMaperitiveMainView : IMainAppView
    {
        event EventHandler BeforeClosed;

        event EventHandler<KeyPressedEventArgs> KeyPressed;

        event EventHandler<EventArgs<IList<string>>> FilesDragAndDrop;

        void ToggleFullScreenMode(bool fullScreen);

        void ExitApplication();
    }

    /// <summary>
    /// SetUpdateInfo takes the current Version, the new release info and the reason text in one
    /// call.
    /// </summary>
    public interface IMandatoryUpdateDialog : IView
    {
        string Run();

        void SetUpdateInfo(Version currentVersion, AppReleaseInfo newVersion, string obsoletenessReason);
    }

    /// <summary>
    /// The document is filled either from text or from a Uri. The customization action receives an
    /// IWebBrowser.
    /// </summary>
    public interface IHtmlDocumentView : IDockableView, IDocumentView
    {
        IWebBrowser WebBrowser { get; }

        void SetTextBoxCustomizationAction(Action<IWebBrowser> action);

        void SetDocumentTitleAndText(string title, string text);

        void SetDocumentTitleAndLocation(string title, Uri location);
    }

    /// <summary>
    /// Adds no members of its own: the map editor's view is defined by IDockableView and
    /// IDocumentView alone.
    /// </summary>
    public interface IMapEditorView : IDockableView, IDocumentView
    {
    }

    /// <summary>
    /// Adds no members to IView.
    /// </summary>
    public interface IApplicationStatusView : IView
    {
    }

    public interface INewsView : IDockableView
    {
        void SetNewsContent(string title, string text, DateTime newsTime);

        void SetNavigationButtons(bool prevEnabled, bool nextEnabled);

        void ShowNoNewsMessage();

        void ShowNoNewNewsMessage();
    }

    /// <summary>
    /// SelectedError has the same type, ParsingEvent, as the errors ShowRules receives;
    /// ErrorSelected carries plain EventArgs, so the choice is read from that property.
    /// </summary>
    public interface IRulesView : IDockableView, IDocumentView
    {
        event EventHandler ErrorSelected;

        ParsingEvent SelectedError { get; }

        void HighlightRuleLine(int line);

        void SelectFirstError();

        void ShowRules(string rulesTitle, string rulesLocation, string rulesText, IList<ParsingEvent> errors);
    }

    /// <summary>
    /// AddMapSource, RefreshMapSource and RemoveMapSource address sources by an int index, while
    /// ListSelectedSources returns the layers themselves; MapSourceChecked carries an int and a
    /// bool.
    /// </summary>
    public interface IMapSourcesView : IDockableView
    {
        event EventHandler MapSourceSelected;

        event GenericEventHandler<int, bool> MapSourceChecked;

        event EventHandler MapSourceRemoveButtonClicked;

        event EventHandler MapSourceZoomBoundsButtonClicked;

        bool RemoveButtonEnabled { get; set; }

        bool ZoomBoundsButtonEnabled { get; set; }

        void AddMapSource(IMapDataLayer layer, int layerIndex);

        void ClearSelection();

        void RefreshMapSource(IMapDataLayer layer, int layerIndex);

        void RemoveMapSource(int layerIndex);

        void ShowMapSources(IEnumerable<IMapDataLayer> layers);

        IList<IMapDataLayer> ListSelectedSources();
    }

    /// <summary>
    /// AddLogEntry takes the same TaskReportVerbosityLevel that the task contexts report with. OK
    /// and Cancel each have their own toggle, so they can be enabled independently.
    /// </summary>
    public interface ITaskExecutionDialog : IView
    {
        string Run();

        event EventHandler Shown;

        event EventHandler CancelButtonClicked;

        void AddLogEntry(TaskReportVerbosityLevel verbosity, string message);

        void ClearLog();

        void SetTitle(string title);

        void ToggleCancelButtonEnabled(bool enabled);

        void ToggleOkButtonEnabled(bool enabled);
    }

    /// <summary>
    /// SendMailButtonClicked is the only event this dialog adds; the notice panel is shown and
    /// hidden by two separate calls.
    /// </summary>
    public interface IErrorReportDialog : IView
    {
        string Run();

        event EventHandler SendMailButtonClicked;

        void HideNoticePanel();

        void ShowNoticePanel();

        void SetErrorReport(string errorReport);
    }

    /// <summary>
    /// The plain-text counterpart of IHtmlDocumentView: the customization action gets an ITextBox
    /// instead of an IWebBrowser, and there is no Uri form.
    /// </summary>
    public interface ITextDocumentView : IDockableView, IDocumentView
    {
        ITextBox TextBox { get; }

        void SetTextBoxCustomizationAction(Action<ITextBox> action);

        void SetDocumentTitleAndText(string title, string text);
    }

    /// <summary>
    /// Takes the location already formatted as text.
    /// </summary>
    public interface ILocationDisplayView : IView
    {
        void DisplayLocation(string locationText);
    }
}
