/*
 * Implements the view as a WinForms window. A read-only grid of scales fills the space left beside
 * a panel of editors for the current scale and a row of buttons along the bottom. Selecting a grid
 * row raises SelectedChanged with the row index. The save and delete buttons raise their commands,
 * and the presenter then reads or writes the Current* properties. The new-number button writes the
 * result of the function set through GenNewNumber into the number editor. Ready is raised from the
 * Shown event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace DKDibalConfig
{
    public class MainForm : Form, IDKDibalCfgView
    {
        private readonly DataGridView _grid = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            MultiSelect = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        /// <summary>
        /// The limits span the whole int range, so any int the presenter writes fits, and the
        /// getter's decimal-to-int cast cannot overflow.
        /// </summary>
        private readonly NumericUpDown _number = new NumericUpDown { Minimum = int.MinValue, Maximum = int.MaxValue };
        private readonly TextBox _ip = new TextBox();
        /// <summary>
        /// The range is 0 to IPEndPoint.MaxPort, and 0 is what an absent endpoint writes.
        /// </summary>
        private readonly NumericUpDown _port = new NumericUpDown { Maximum = IPEndPoint.MaxPort };
        private readonly ComboBox _model = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox _name = new TextBox();
        private readonly NumericUpDown _group = new NumericUpDown { Minimum = int.MinValue, Maximum = int.MaxValue };
        private Func<int> _genNewNumber;

        public event EventHandler Ready;
        public event EventHandler SaveCommand;
        public event EventHandler DeleteCommand;
        public event EventHandler<int> SelectedChanged;

        public MainForm()
        {
            Text = "Настройка весов";
            Width = 640;
            var fields = new TableLayoutPanel { Dock = DockStyle.Right, Width = 280, ColumnCount = 2 };
            // Labels and editors are paired by index, and the two-column table fills row by row,
            // so each label sits to the left of its editor.
            var labels = new[] { "Номер", "IP-адрес", "Порт", "Модель", "Название", "Группа" };
            var editors = new Control[] { _number, _ip, _port, _model, _name, _group };
            for (var i = 0; i < editors.Length; i++)
            {
                fields.Controls.Add(new Label { Text = labels[i], AutoSize = true });
                editors[i].Width = 170;
                fields.Controls.Add(editors[i]);
            }
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35 };
            // This button only fills the number editor with the generator's result; nothing is
            // stored until SaveCommand runs.
            buttons.Controls.Add(NewButton("Новые", (o, e) => _number.Value = _genNewNumber()));
            buttons.Controls.Add(NewButton("Сохранить", (o, e) => SaveCommand?.Invoke(this, EventArgs.Empty)));
            buttons.Controls.Add(NewButton("Удалить", (o, e) => DeleteCommand?.Invoke(this, EventArgs.Empty)));
            Controls.AddRange(new Control[] { _grid, fields, buttons });
            _grid.CurrentCellChanged += (o, e) =>
            {
                // CurrentRow can be null, for example while the grid is being rebound, and no
                // event is raised then.
                if (_grid.CurrentRow != null) SelectedChanged?.Invoke(this, _grid.CurrentRow.Index);
            };
            // The presenter shows its load errors on Ready, so it waits until the window is shown.
            Shown += (o, e) => Ready?.Invoke(this, EventArgs.Empty);
        }

        private static Button NewButton(string text, EventHandler click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Closing the form that Application.Run was given also ends the application's message
        /// loop.
        /// </summary>
        public void HandleFatalError(string caption, string message)
        {
            HandleError(caption, message);
            Close();
        }

        public void HandleError(string caption, string message)
        {
            MessageBox.Show(this, message, caption);
        }

        /// <summary>
        /// ToArray supplies the array that AddRange takes. An empty sequence leaves nothing
        /// selected, so CurrentModelIndex reads -1.
        /// </summary>
        public IEnumerable<string> Models
        {
            // The presenter saves the chosen model, so a new scale starts with the first one.
            set { _model.Items.Clear(); _model.Items.AddRange(value.ToArray()); if (_model.Items.Count > 0) _model.SelectedIndex = 0; }
        }

        public DataTable ScalesTable
        {
            set
            {
                // Assigning DataSource regenerates the grid's columns, so the sort modes must be
                // set after this line.
                _grid.DataSource = value;
                // Row indexes map to the presenter's list positions, so the rows keep their order.
                foreach (DataGridViewColumn column in _grid.Columns) column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
        }

        public Func<int> GenNewNumber
        {
            set { _genNewNumber = value; }
        }

        public int CurrentLogicalNumber
        {
            get { return (int) _number.Value; }
            set { _number.Value = value; }
        }

        /// <summary>
        /// Yields null whenever the address text does not parse, even if a port is set. For
        /// example, "" with port 5001 gives null, while a valid address with 5001 gives that
        /// address on port 5001.
        /// </summary>
        public IPEndPoint CurrentEndPoint
        {
            get
            {
                IPAddress address;
                return IPAddress.TryParse(_ip.Text, out address) ? new IPEndPoint(address, (int) _port.Value) : null;
            }
            set
            {
                // Writing null clears the text and sets port 0, so reading the property back gives
                // null again.
                _ip.Text = value == null ? "" : value.Address.ToString();
                _port.Value = value == null ? 0 : value.Port;
            }
        }

        /// <summary>
        /// -1 means no model is selected. The ComboBox throws on any other value outside the item
        /// range.
        /// </summary>
        public int CurrentModelIndex
        {
            get { return _model.SelectedIndex; }
            set { _model.SelectedIndex = value; }
        }

        public string CurrentName
        {
            get { return _name.Text; }
            set { _name.Text = value; }
        }

        public int CurrentScalesGroup
        {
            get { return (int) _group.Value; }
            set { _group.Value = value; }
        }
    }
}
