// Stand-in for the DevExpress WinForms controls (XtraEditors, XtraTab, XtraVerticalGrid, XtraGrid, skins):
// each control is the System.Windows.Forms control nearest to it, with the members this product calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.Skins
{
    public static class SkinManager
    {
        /// <summary>
        /// Does nothing here. In DevExpress it turns on skinned title bars and borders for XtraForm
        /// windows.
        /// </summary>
        public static void EnableFormSkins() { }
    }
}

namespace DevExpress.UserSkins
{
    public static class BonusSkins
    {
        /// <summary>
        /// Registers no skins here, unlike DevExpress, which makes the bonus skins available by
        /// name.
        /// </summary>
        public static void Register() { }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static readonly UserLookAndFeel Default = new UserLookAndFeel();
        public string SkinName { get; private set; }
        /// <summary>
        /// Only records the name and restyles no control, unlike DevExpress, which applies the skin
        /// to the controls that use the default look and feel.
        /// </summary>
        public void SetSkinStyle(string skinName) { SkinName = skinName; }
    }
}

namespace DevExpress.Utils
{
    public class AppearanceObject
    {
        private readonly Control _owner;
        internal AppearanceObject(Control owner) { _owner = owner; }
        public Font Font { get { return _owner.Font; } set { _owner.Font = value; } }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder }
    public enum ButtonPredefines { Combo }
    public enum TextEditStyles { Standard, DisableTextEditor }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; private set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit : ISupportInitialize
    {
        protected readonly Control Owner;
        internal RepositoryItemTextEdit(Control owner) { Owner = owner; Appearance = new AppearanceObject(owner); }
        public AppearanceObject Appearance { get; private set; }
        public bool ReadOnly { get { return ((TextBoxBase)Owner).ReadOnly; } set { ((TextBoxBase)Owner).ReadOnly = value; } }
        /// <summary>
        /// BeginInit and EndInit do nothing in any control of this stub, whereas DevExpress
        /// controls hold back layout and updates between the two calls.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemComboBox : RepositoryItemTextEdit
    {
        internal RepositoryItemComboBox(ComboBox owner) : base(owner) { }
        public ComboBox.ObjectCollection Items { get { return ((ComboBox)Owner).Items; } }
        /// <summary>
        /// The buttons are kept but never drawn, since the WinForms ComboBox shows its own arrow
        /// whatever this list holds. In DevExpress, each EditorButton appears in the editor.
        /// </summary>
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
        public TextEditStyles TextEditStyle
        {
            get { return ((ComboBox)Owner).DropDownStyle == ComboBoxStyle.DropDownList ? TextEditStyles.DisableTextEditor : TextEditStyles.Standard; }
            set { ((ComboBox)Owner).DropDownStyle = value == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
        }
    }
}

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form { }

    public class XtraUserControl : UserControl { }

    // Sizes itself to its text, as the designer's 13-pixel heights would clip it here.
    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
    }

    public class SimpleButton : Button { }

    public class TextEdit : TextBox
    {
        public TextEdit() { Properties = new RepositoryItemTextEdit(this); }
        public RepositoryItemTextEdit Properties { get; private set; }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { Multiline = true; AcceptsReturn = true; AcceptsTab = true; ScrollBars = ScrollBars.Vertical; }
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit() { Properties = new RepositoryItemComboBox(this); }
        public RepositoryItemComboBox Properties { get; private set; }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _borderStyle;
        public PanelControl() { base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; }
        public new BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage { }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        public XtraTabPage SelectedTabPage
        {
            get { return (XtraTabPage)SelectedTab; }
            set { if (TabPages.Contains(value)) SelectedTab = value; }
        }
        public int SelectedTabPageIndex { get { return SelectedIndex; } }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraVerticalGrid
{
    public enum PropertySort { NoSort = System.Windows.Forms.PropertySort.NoSort }

    public class PropertyGridOptionsBehavior
    {
        private readonly PropertyGrid _owner;
        internal PropertyGridOptionsBehavior(PropertyGrid owner) { _owner = owner; }
        public PropertySort PropertySort { get { return (PropertySort)_owner.PropertySort; } set { _owner.PropertySort = (System.Windows.Forms.PropertySort)value; } }
        /// <summary>
        /// These two flags have no effect on the grid here. In DevExpress they decide whether the
        /// user may resize row headers and row values.
        /// </summary>
        public bool ResizeRowHeaders { get; set; }
        public bool ResizeRowValues { get; set; }
    }

    public class PropertyGridControl : PropertyGrid, ISupportInitialize
    {
        public PropertyGridControl() { OptionsBehavior = new PropertyGridOptionsBehavior(this); ToolbarVisible = false; }
        public PropertyGridOptionsBehavior OptionsBehavior { get; private set; }
        // Builds the rows again from the properties of SelectedObject.
        public void RetrieveFields() { Refresh(); }
        public void BeginInit() { }
        public void EndInit() { }
    }

    // Shows the name and description of the row focused in its PropertyGrid, in place of the grid's own help pane.
    public class PropertyDescriptionControl : Label
    {
        private PropertyGridControl _grid;
        public PropertyGridControl PropertyGrid
        {
            get { return _grid; }
            set
            {
                _grid = value;
                _grid.HelpVisible = false;
                _grid.SelectedGridItemChanged += (s, e) =>
                    Text = e.NewSelection == null ? "" : e.NewSelection.Label + Environment.NewLine +
                           (e.NewSelection.PropertyDescriptor == null ? "" : e.NewSelection.PropertyDescriptor.Description);
            }
        }
    }
}

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        public const int InvalidRowHandle = int.MinValue;
        private Views.Grid.GridView _view;

        public GridControl()
        {
            AutoGenerateColumns = false;
            ReadOnly = true;
            AllowUserToAddRows = AllowUserToDeleteRows = MultiSelect = RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        }

        public Views.Grid.GridView MainView
        {
            get { return _view; }
            set { _view = value; value.Attach(this); }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn : DataGridViewTextBoxColumn
    {
        public string FieldName { get { return DataPropertyName; } set { DataPropertyName = value; } }
        public string Caption { get { return HeaderText; } set { HeaderText = value; } }
        // Order among the shown columns; below 0 hides the column.
        public int VisibleIndex { get; set; }
    }

    /// <summary>
    /// Only inserting a column calls Sync. Changing a column's VisibleIndex after it is added
    /// therefore neither moves nor hides it here, whereas DevExpress applies such a change at once.
    /// </summary>
    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly Views.Grid.GridView _view;
        internal GridColumnCollection(Views.Grid.GridView view) { _view = view; }
        public void AddRange(GridColumn[] columns) { foreach (var column in columns) Add(column); }
        protected override void InsertItem(int index, GridColumn item) { base.InsertItem(index, item); _view.Sync(); }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Columns;

    public class GridView : Component, ISupportInitialize
    {
        private GridControl _grid;

        public GridView() { Columns = new GridColumnCollection(this); }

        public GridColumnCollection Columns { get; private set; }

        public GridControl GridControl { get { return _grid; } set { value.MainView = this; } }

        public int FocusedRowHandle
        {
            get { return _grid == null || _grid.CurrentRow == null ? GridControl.InvalidRowHandle : _grid.CurrentRow.Index; }
            set
            {
                var column = _grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Visible);
                if (value >= 0 && value < _grid.Rows.Count && column != null) _grid.CurrentCell = _grid[column.Index, value];
            }
        }

        public object GetFocusedRow() { return _grid == null || _grid.CurrentRow == null ? null : _grid.CurrentRow.DataBoundItem; }

        // Reads the DataSource again (a plain list tells no changes), keeping the focused row where it
        // still exists. A fresh BindingContext drops the old position, past the end of a shorter list.
        public void RefreshData()
        {
            var focused = FocusedRowHandle;
            var source = _grid.DataSource;
            _grid.DataSource = null;
            _grid.BindingContext = new BindingContext();
            _grid.DataSource = source;
            FocusedRowHandle = focused;
        }

        internal void Attach(GridControl grid) { _grid = grid; Sync(); }

        internal void Sync()
        {
            if (_grid == null) return;
            _grid.Columns.Clear();
            foreach (var column in Columns.Where(c => c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex)) _grid.Columns.Add(column);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
