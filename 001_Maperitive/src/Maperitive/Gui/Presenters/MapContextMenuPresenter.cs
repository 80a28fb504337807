/*
 * Drives the map's right-click context menu. The constructor registers a fixed menu structure once
 * with a context menu controller. Each time the menu opens, the menu is prepared for the spot
 * under the cursor. Opening is cancelled on an empty map. Otherwise the handler forces selection
 * of the element under the cursor, records the mouse position in a shared scripting parameter,
 * toggles the object-related items, and rebuilds a custom group from the selected element's own
 * items. The controller resets the recorded position after a menu command runs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Deska.Mvp;
using Deska.Texo;
using Deska.Texo.Menus;
using Karta;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

namespace Maperitive.Gui.Presenters
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class MapContextMenuPresenter : ScreenPresenterBase<IMapContextMenu>, IMapContextMenuPresenter
    {
        private readonly IMainMapContext mainMapContext;

        /// <summary>
        /// Created in the constructor from the view's context menu element, and used both to
        /// register the structure and to enable, disable, add and remove items at opening time.
        /// </summary>
        private IContextMenuController contextMenuController;

        /// <summary>
        /// Scripting parameter set when the menu opens and reset after a menu command runs, so the
        /// opening position is held while that command executes.
        /// </summary>
        private readonly MousePositionScriptingParameter mousePositionScriptingParameter;

        private readonly IMapDisplayController mapDisplayController;

        /// <summary>
        /// Tags mark the two items that only apply when a map element is under the cursor; they are
        /// enabled or disabled by tag on every opening.
        /// </summary>
        private const string TagProperties = "properties";
        private const string TagZoomObject = "zoom-object";

        public MapContextMenuPresenter(IMainMapContext mainMapContext, IMapContextMenu view, ITexoAutoFactory texoAutoFactory, MousePositionScriptingParameter mousePositionScriptingParameter, IMapDisplayController mapDisplayController)
            : base(view)
        {
            this.mainMapContext = mainMapContext;
            this.mousePositionScriptingParameter = mousePositionScriptingParameter;
            this.mapDisplayController = mapDisplayController;

            View.TouchScreenContextMenuOpening += OnContextMenuOpening;

            this.contextMenuController = texoAutoFactory.CreateContextMenuController(View.ContextMenuElement);

            CreateMenuStructure();
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private void CreateMenuStructure()
        {
            MenuGroupBuilder menuBuilder = new MenuGroupBuilder("toggle-setting");

            // Properties item command text, which sets gui.layout.properties.visible to true.
            string propertiesCommand = String.Format(CultureInfo.InvariantCulture, "{0} name={1} value=true", "set-setting", "gui.layout.properties.visible");
            
            // The first group, tagged "standard", holds four position-based items, three of them
            // marked Silent. The second group holds the object items carrying the enable/disable
            // tags. The "standard" tag is also the anchor used when the custom group is added at
            // opening time.
            menuBuilder.Menu(null).Group().Tag("standard")
                .Item("Dump This &Position", "dump-pos").ToGroup()
                .Item("&Center Map Here", "center-map").Silent().ToGroup()
                .Item("P&lace Printing Bounds Here", "place-print-bounds").Silent().ToGroup()
                .Item("Place &Geometry Bounds Here", "place-geo-bounds").Silent().ToGroup()
                .ToMenuList().Group()
                .Item("&Zoom On Object", "zoom-selected-object").Tag(TagZoomObject).ToGroup()
                .Item("P&roperties", propertiesCommand).Icon("Properties.16.png").Tag(TagProperties).ToGroup()
                .ToMenuList().ToParentGroup();

            contextMenuController.RegisterMenuStructure(menuBuilder.ContextMenuItemsList);
            // Runs after a menu command executes, so the stored mouse position does not outlive
            // the command.
            contextMenuController.AfterCommandExecutionAction = ClearMousePositionInTheScriptingParameter;
        }

        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // On an empty map the menu is not shown at all and none of the preparation steps run.
            if (mainMapContext.MainMap.IsEmpty)
            {
                e.Cancel = true;
                return;
            }
            else
            {
                e.Cancel = false;
            }

            // Order matters: the raised right click must select the element under the cursor
            // before the later steps read IsMapElementSelectedAndHovering and SelectedMapElement.
            ForceMapElementSelection();
            RecordMousePositionInTheScriptingParameter();
            EnablePropertiesMenuItemIfMapElementIsUnderMouseCursor();
            FillCustomMenuItemsIfMapElementIsUnderMouseCursor();
        }

        private void ForceMapElementSelection()
        {
            mapDisplayController.RaiseRightMouseClickEvent();
        }

        private void RecordMousePositionInTheScriptingParameter()
        {
            // The view must also implement ITouchScreen; otherwise this cast throws
            // InvalidCastException.
            mousePositionScriptingParameter.SetValue(((ITouchScreen)View).CurrentMousePosition);
        }

        private void ClearMousePositionInTheScriptingParameter()
        {
            mousePositionScriptingParameter.ResetValue();
        }

        private void EnablePropertiesMenuItemIfMapElementIsUnderMouseCursor()
        {
            if (mapDisplayController.IsMapElementSelectedAndHovering)
            {
                contextMenuController.EnableMenuItem(TagZoomObject);
                contextMenuController.EnableMenuItem(TagProperties);
            }
            else
            {
                contextMenuController.DisableMenuItem(TagZoomObject);
                contextMenuController.DisableMenuItem(TagProperties);
            }
        }

        private void FillCustomMenuItemsIfMapElementIsUnderMouseCursor()
        {
            // The custom group is removed on every opening and re-added only when an element is
            // under the cursor, so items from an earlier element never linger.
            contextMenuController.RemoveMenuGroup("custom");
            if (mapDisplayController.IsMapElementSelectedAndHovering)
            {
                contextMenuController.AddMenuGroup("custom", "standard", mapDisplayController.SelectedMapElement.ListElementMenuItems());
            }
        }
    }
}
