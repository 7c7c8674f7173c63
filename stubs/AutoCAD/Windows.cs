// Stand-in for AutoCAD (Autodesk.AutoCAD.Windows, Autodesk.Windows ribbon, Autodesk.Internal.Windows, Interop, Internal): plain objects, nothing is shown.
using System.Collections;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum DockSides { None = 0, Left = 0x1000 << 1, Right = 0x8000 }

    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 0x2, ShowAutoHideButton = 0x4, ShowCloseButton = 0x8, Snappable = 0x20, NoTitleBar = 0x8000
    }

    public enum IconType { None = 0, Information = 1, Critical = 3 }

    public class Window : DisposableWrapper
    {
        private bool _visible;
        public virtual bool Visible { get => _visible; set => _visible = value; }
        public System.Drawing.Size Size { get; set; }
        public System.Drawing.Icon Icon { get; set; }
        public System.Windows.Size DeviceIndependentSize => new System.Windows.Size(Size.Width, Size.Height);
    }

    public class Palette
    {
        internal Palette(string name, System.Windows.Forms.Control control) { Name = name; Control = control; }
        public string Name { get; set; }
        internal System.Windows.Forms.Control Control { get; }
    }

    public class PaletteActivatedEventArgs : EventArgs
    {
        internal PaletteActivatedEventArgs(Palette activated) { Activated = activated; }
        public Palette Activated { get; }
    }

    public delegate void PaletteActivatedEventHandler(object sender, PaletteActivatedEventArgs e);

    public class PaletteSet : Window
    {
        private readonly List<Palette> _palettes = new List<Palette>();
        private int _active = -1;

        /// <summary>
        /// The name and tool id are dropped in this stub; AutoCAD's PaletteSet uses the name as the
        /// set's title and the id to keep its layout between sessions.
        /// </summary>
        public PaletteSet(string name, Guid toolId) { }

        public DockSides DockEnabled { get; set; }
        public PaletteSetStyles Style { get; set; }
        public System.Drawing.Size MinimumSize { get; set; }
        public bool KeepFocus { get; set; }
        public System.Drawing.Icon DarkThemedIcon { get; set; }
        public System.Drawing.Icon LightThemedIcon { get; set; }
        public System.Drawing.Icon LargeDarkThemedIcon { get; set; }
        public System.Drawing.Icon LargeLightThemedIcon { get; set; }

        public event PaletteActivatedEventHandler PaletteActivated;

        public Palette Add(string name, System.Windows.Forms.Control control)
        {
            var palette = new Palette(name, control);
            _palettes.Add(palette);
            return palette;
        }

        public void Activate(int index)
        {
            _active = index;
            PaletteActivated?.Invoke(this, new PaletteActivatedEventArgs(_palettes[index]));
        }

        // Showing the set activates its current palette, as AutoCAD does.
        public override bool Visible
        {
            get => base.Visible;
            set
            {
                var show = value && !base.Visible;
                base.Visible = value;
                if (show && _palettes.Count > 0) Activate(Math.Max(0, _active));
            }
        }
    }

    public class StatusBarItem : DisposableWrapper
    {
        public string ToolTipText { get; set; }
    }

    public sealed class TrayItemBubbleWindow : DisposableWrapper
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public IconType IconType { get; set; }
    }

    public class TrayItem : StatusBarItem
    {
        internal readonly List<TrayItemBubbleWindow> Bubbles = new List<TrayItemBubbleWindow>();

        // The bubble's title and text go to the command line of the active drawing.
        public void ShowBubbleWindow(TrayItemBubbleWindow bubble)
        {
            Bubbles.Add(bubble);
            ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage($"\n[{bubble.IconType}] {bubble.Title}: {bubble.Text}");
        }

        public void CloseBubbleWindows() => Bubbles.Clear();
    }

    // Nothing is shown: the dialog takes its answer from the active editor's queue (a Color means OK, anything else Cancel).
    public sealed class ColorDialog : IDisposable
    {
        [Flags]
        public enum ColorTabs { ACITab = 1, TrueColorTab = 2, ColorBookTab = 4 }

        public Colors.Color Color { get; set; }
        internal ColorTabs Tabs = ColorTabs.ACITab | ColorTabs.TrueColorTab | ColorTabs.ColorBookTab;

        public void SetDialogTabs(ColorTabs value) => Tabs = value;

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            var answers = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.Answers;
            if (answers != null && answers.Count > 0 && answers.Peek() is Colors.Color c)
            {
                answers.Dequeue();
                Color = c;
                return System.Windows.Forms.DialogResult.OK;
            }
            if (answers != null && answers.Count > 0) answers.Dequeue();
            return System.Windows.Forms.DialogResult.Cancel;
        }

        public void Dispose() { }
    }
}

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard = 0, Large = 1 }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public object ToolTip { get; set; }
        public double MinWidth { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public RibbonItemSize Size { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }

    public class RibbonCommandItem : RibbonItem
    {
        public System.Windows.Input.ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        public System.Windows.Controls.Orientation Orientation { get; set; }
    }

    public class RibbonItemCollection : Collection<RibbonItem> { }

    public class RibbonPanelSource : RibbonItem
    {
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }

        public RibbonItem FindItem(string id, bool searchInSlideOutPanel) =>
            Source?.Items.FirstOrDefault(i => i.Id == id);
    }

    public class RibbonPanelCollection : Collection<RibbonPanel> { }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public RibbonPanelCollection Panels { get; } = new RibbonPanelCollection();
    }

    public class RibbonTabCollection : Collection<RibbonTab> { }

    public class RibbonControl
    {
        public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
        /// <summary>
        /// The searchActiveTabOnly flag is ignored in this stub, so every tab is searched; the
        /// ribbon library limits the search to the active tab when the flag is true.
        /// </summary>
        public RibbonPanel FindPanel(string id, bool searchActiveTabOnly) =>
            Tabs.SelectMany(t => t.Panels).FirstOrDefault(p => p.Source?.Id == id);
    }

    public class RibbonItemEventArgs : EventArgs
    {
    }

    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; internal set; } = new RibbonControl();
        /// <summary>
        /// Nothing in this stub raises this event, so handlers never run; the ribbon library raises
        /// it as ribbon items are initialized.
        /// </summary>
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
    }
}

namespace Autodesk.Internal.Windows
{
    public class ToolTip : System.Windows.Window
    {
        public ToolTip() { ShowActivated = false; }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        // Nothing is drawn: the block image is a blank bitmap in the background colour.
        public static IntPtr GetBlockImage(ObjectId blockId, int width, int height, Colors.Color backgroundColor)
        {
            if (!(blockId.Target is BlockTableRecord)) throw new Runtime.Exception("eInvalidInput");
            using (var bitmap = new System.Drawing.Bitmap(Math.Max(1, width), Math.Max(1, height)))
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap)) g.Clear(backgroundColor.ColorValue);
                return bitmap.GetHbitmap();
            }
        }
    }
}

namespace Autodesk.AutoCAD.Interop
{
    public interface IAcadMenuGroup
    {
        string Name { get; }
    }

    public interface AcadMenuGroup : IAcadMenuGroup { }

    public interface IAcadMenuGroups : IEnumerable
    {
    }

    public interface AcadMenuGroups : IAcadMenuGroups { }

    public interface IAcadApplication
    {
        AcadMenuGroups MenuGroups { get; }
    }

    public interface AcadApplication : IAcadApplication { }

    // The application's COM object: menu groups, and Preferences.Files.SupportPath for late-bound callers.
    internal sealed class AcadApplicationObject : AcadApplication
    {
        internal readonly MenuGroupList Groups = new MenuGroupList { "ACAD" };
        public AcadMenuGroups MenuGroups => Groups;
        public PreferencesObject Preferences { get; } = new PreferencesObject();

        internal sealed class MenuGroupList : List<string>, AcadMenuGroups
        {
            IEnumerator IEnumerable.GetEnumerator() => this.Select(n => (AcadMenuGroup)new MenuGroup(n)).GetEnumerator();
        }

        private sealed class MenuGroup : AcadMenuGroup
        {
            internal MenuGroup(string name) { Name = name; }
            public string Name { get; }
        }

        public sealed class PreferencesObject
        {
            public FilesObject Files { get; } = new FilesObject();
        }

        public sealed class FilesObject
        {
            public string SupportPath { get; set; } = string.Empty;
        }
    }
}
