using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DataExtractionWizard;
using Autodesk.AutoCAD.EditorInput;
using Xunit;

namespace DataExtractionWizard.Tests
{
    /// <summary>The host stand-in's drawing, documents and prompts as the plug-in's code uses them.</summary>
    public class HostTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "hosttests-" + Guid.NewGuid().ToString("N"));
        readonly TextWriter output = Console.Out;
        readonly StringWriter console = new StringWriter();
        Document doc;

        public HostTests()
        {
            Directory.CreateDirectory(folder);
            Console.SetOut(console);
        }

        public void Dispose()
        {
            Console.SetOut(output);
            HostProgram.Input = Console.In;
            Application.DocumentManager.Documents.Remove(doc);
            Directory.Delete(folder, true);
        }

        /// <summary>Opens a copy of the sample drawing, or an untitled drawing, as the active document.</summary>
        Document Open(bool sample)
        {
            string path = null;
            if (sample)
            {
                path = Path.Combine(folder, "sample.dwg");
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(HostTests).Assembly.Location), "../../../../../stubs/samples/sample.dwg"), path);
            }
            return doc = HostProgram.OpenDocument(path);
        }

        static void Type(string input) { HostProgram.Input = new StringReader(input); }

        [Fact]
        public void J11_AnEmptyPointIsNoneAndAnUncommittedTransactionTakesTheTableOut()
        {
            Database db = Open(true).Database;
            var table = new Table { TableStyle = db.Tablestyle };
            var jig = new AcDxTableJig(table);

            // An empty answer is no point: PlaceTable aborts then (TableTests places one at a typed point).
            Type("\n");
            Assert.Equal(PromptStatus.None, jig.PlaceTable().Status);

            // PlaceTable appends inside its own transaction and aborts it when the user cancels.
            ObjectId id;
            using (Transaction outer = db.TransactionManager.StartTransaction())
            {
                id = jig.Append();
                Assert.Contains(table, db.Block(Database.ModelSpace).GetEntities());
                Assert.True(jig.Append().IsNull);
            }
            Assert.True(id.IsErased);
            Assert.DoesNotContain(table, db.Block(Database.ModelSpace).GetEntities());
        }

        // J2: as the host's message loop does, a prompt lets windows handle what is pending before it waits, so a
        // window closed before it leaves the screen.
        [Fact]
        public void APromptHandlesPendingWindowMessagesFirst()
        {
            using (var form = new System.Windows.Forms.Form())
            {
                bool handled = false;
                form.Show();
                form.BeginInvoke((Action)(() => handled = true));
                Type("LIST\n");
                Assert.Equal("LIST", HostProgram.ReadInput("Command: ", true));
                Assert.True(handled);
            }
        }

        [Fact]
        public void J11_TableInfoReadsTheTableStyleOfTheDrawing()
        {
            Database db = Open(true).Database;
            ObjectId schedule = db.TableStyle("Schedule").ObjectId;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var info = new TableInfo(schedule, new System.Data.DataTable(), "Doors");
                Assert.True(info.HasTitleRow);
                Assert.Equal(0.2, info.DataTextHeight);
                Assert.Equal(2 * 0.08 + 4.0 / 3.0 * 0.3, info.TitleRowHeight, 9);
                Assert.Equal(0.5, info.HorizontalPadding, 9);
                Assert.Equal(db.TextStyleId("Standard"), info.HeaderTextStyle);
                tr.Commit();
            }
        }
    }
}
