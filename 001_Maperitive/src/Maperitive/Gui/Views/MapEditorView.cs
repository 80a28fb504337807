/*
 * A dockable view that only asks its container for a content panel with an empty title. It places
 * no controls of its own, so the panel it registers stays blank.
 */
using Brejc.Common.Events;
using Brejc.Common.Tasks;
using Deska.Mvp;
using Deska.Texo;
using Maperitive.Gui.Models;
using Maperitive.Gui.Services;
using Brejc.Common.FileSystem;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using Deska.Theming;
using Deska.Infrastructure;
using System.Diagnostics.CodeAnalysis;
using Karta;

namespace Maperitive.Gui.Views
{
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class MapEditorView : DockableViewBase, IMapEditorView
	{
		public override void Build(IDockablePanel container)
		{
			base.Build(container);
			container.PrepareContentPanel(this, string.Empty);
		}
	}
}
