/*
 * Loads the plug-in assembly into the host and checks what its initialization registers, then
 * unloads it and checks that the object context menus are empty again.
 */
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DataExtractionWizard;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace DataExtractionWizard.Tests
{
    public class PluginLoadTests
    {
        [Fact]
        public void InitializeRegistersTheTableMenuAndTheCommandsAndTerminateRemovesIt()
        {
            Assert.True(HostProgram.LoadPlugin(typeof(MyApplication).Assembly.Location));

            // Single fails unless exactly one object context menu is keyed by the Table class;
            // that menu must be an AcDxTableMenu with one item.
            var menu = Application.ObjectContextMenus.Single(m => m.Key == RXObject.GetClass(typeof(Table))).Value;
            Assert.IsType<AcDxTableMenu>(menu);
            Assert.Single(menu.MenuItems);
            foreach (string name in new[] { "DATAEXTRACTION", "EATTEXT", "-DATAEXTRACTION", "-EATTEXT" })
                Assert.True(HostProgram.Commands.ContainsKey(name), name);

            HostProgram.Unload();
            Assert.Empty(Application.ObjectContextMenus);
        }
    }
}
