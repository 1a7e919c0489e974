/*
 * Drives the real form and presenter through their controls. Each test resets the stored config,
 * opens the window, clicks buttons by their text and moves the grid's current cell. It then checks
 * the form's Current* properties, the grid's second column and what Config.Load reads back from
 * the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using DKDibalConfig;
using LorleLix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A real MainForm joined to a real MainPresenter as Program joins them; a Config value is always
    /// stored, so no message box opens.
    /// </summary>
    public class MainFormTests
    {
        private static MainForm Open(string config)
        {
            Store.Reset(config);
            var form = new MainForm();
            new MainPresenter(form);
            form.Show();
            // The Shown event arrives through the message queue, so DoEvents is what lets Ready
            // reach the presenter before the test goes on.
            Application.DoEvents();
            return form;
        }

        private static IEnumerable<Control> All(Control parent)
        {
            // Recurses depth first and lists each control before its children, so buttons and the
            // grid nested in layout panels are found.
            return parent.Controls.Cast<Control>().SelectMany(control => All(control).Prepend(control));
        }

        private static void Click(Form form, string text)
        {
            // Single throws unless exactly one button has this text, so button labels must stay
            // unique.
            All(form).OfType<Button>().Single(button => button.Text == text).PerformClick();
        }

        private static DataGridView Select(Form form, int row)
        {
            var grid = All(form).OfType<DataGridView>().Single();
            // Setting CurrentCell raises CurrentCellChanged, and the form turns that into
            // SelectedChanged with this row index.
            grid.CurrentCell = grid.Rows[row].Cells[0];
            return grid;
        }

        private static IEnumerable<object> Names(DataGridView grid)
        {
            // Reads column 1, which holds the scale names in the presenter's table.
            return grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[1].Value);
        }

        [Fact]
        public void ShownWindowListsStoredScalesAndModels()
        {
            using (var form = Open(Store.TwoScales))
            {
                // Selecting row 0 here only serves to fetch the grid.
                Assert.Equal(new[] { "A", "B" }, Names(Select(form, 0)));
                Assert.Equal(new[] { "Dibal 500" }, All(form).OfType<ComboBox>().Single().Items.Cast<string>());
            }
        }

        [Fact]
        public void SelectingARowFillsTheFields()
        {
            using (var form = Open(Store.TwoScales))
            {
                Select(form, 1);
                // Scale 3 has no stored address or port, so its endpoint reads null, and its model
                // is the only one listed, index 0.
                Assert.Equal(new object[] { 3, null, 0, "B", 1 }, new object[] { form.CurrentLogicalNumber, form.CurrentEndPoint, form.CurrentModelIndex, form.CurrentName, form.CurrentScalesGroup });
                Select(form, 0);
                Assert.Equal(new IPEndPoint(IPAddress.Loopback, 5001), form.CurrentEndPoint);
                Assert.Equal(2, form.CurrentScalesGroup);
            }
        }

        [Theory]
        [InlineData(Store.TwoScales, 4)]
        [InlineData("<Config><Scales /></Config>", 0)]
        public void NewGivesOneMoreThanTheHighestNumber(string config, int number)
        {
            using (var form = Open(config))
            {
                Click(form, "Новые");
                Assert.Equal(number, form.CurrentLogicalNumber);
            }
        }

        [Fact]
        public void SaveEditsAnExistingNumberAndAddsANewOne()
        {
            using (var form = Open(Store.TwoScales))
            {
                Select(form, 1);
                Click(form, "Сохранить");
                Select(form, 1);
                form.CurrentName = "C";
                form.CurrentEndPoint = new IPEndPoint(IPAddress.Loopback, 5002);
                // Number 3 is kept, so this save replaces B with C rather than adding a row. The
                // number 4 from the next click then adds D at the end.
                Click(form, "Сохранить");
                Click(form, "Новые");
                form.CurrentName = "D";
                Click(form, "Сохранить");
                Assert.Equal(new[] { "A", "C", "D" }, Names(Select(form, 0)));
                Exception ex;
                var stored = Config.Load(Store.Guid, out ex).Scales;
                Assert.Equal(new[] { "A", "C", "D" }, stored.Select(scale => scale.Name));
                Assert.Equal(new[] { 0, 3, 4 }, stored.Select(scale => scale.LogicalNumber));
            }
        }

        [Fact]
        public void SaveOnAnEmptyListStoresANewScaleWithNoAddressAndTheFirstModel()
        {
            using (var form = Open("<Config><Scales /></Config>"))
            {
                Click(form, "Новые");
                Click(form, "Сохранить");
                Exception ex;
                var scale = Config.Load(Store.Guid, out ex).Scales.Single();
                // With no address entered, the stored scale has null IpBytes and port 0, and its
                // model is the first one, which Models preselects.
                Assert.Equal(new object[] { null, (ushort) 0, ScaleModel.Dibal500 }, new object[] { scale.IpBytes, scale.Port, scale.Model });
            }
        }

        [Fact]
        public void DeleteRemovesTheCurrentScale()
        {
            using (var form = Open(Store.TwoScales))
            {
                Select(form, 1);
                Click(form, "Удалить");
                // Deleting the selected row 1 removes number 3 from both the grid and the store.
                Assert.Equal(new[] { "A" }, Names(Select(form, 0)));
                Exception ex;
                Assert.Equal(new[] { 0 }, Config.Load(Store.Guid, out ex).Scales.Select(scale => scale.LogicalNumber));
            }
        }
    }
}
