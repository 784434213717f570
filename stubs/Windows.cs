// Host stand-in (not the real host): the Autodesk.AutoCAD.Windows context menus that the plug-in registers; the
// start opens them (MENU).
using System;

namespace Autodesk.AutoCAD.Windows
{
    public class ContextMenuExtension
    {
        public string Title { get; set; }
        public event EventHandler Popup;
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();

        /// <summary>What the host does when the menu opens: raises Popup with the menu as sender.</summary>
        internal void OnPopup() { Popup?.Invoke(this, EventArgs.Empty); }
    }

    public class MenuItem
    {
        public MenuItem(string text) { Text = text; Enabled = true; }
        public event EventHandler Click;
        public bool Enabled { get; set; }
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();
        internal string Text { get; }

        /// <summary>What the host does when the item is picked.</summary>
        internal void OnClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class MenuItemCollection : System.Collections.ObjectModel.Collection<MenuItem>
    {
    }
}
