// Host stand-in (not the real host): the Autodesk.AutoCAD.Windows API that the plug-in calls. Members that no host issue has filled yet
// throw NotImplementedException naming themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Internal.Calculator;
using Autodesk.Windows;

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
