/*
 * Shows a DataTable in a DataGrid whose columns come from an XML form description, with a toolbar
 * to add and delete rows. Load needs XmlDocument and DataTable set first. It maps the single table
 * style to the table's name, rebuilds one column style per "Control" element from the type that
 * element names, sets up each hosted editor, then binds the grid. Add hands row creation to the
 * parent work item; Delete removes the current row of the table's default view. The Delete
 * button's enabled state follows the grid's current row.
 */
namespace ZenroLin.Mobile.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Xml;

	using ZenroLin.Exceptions;
	using ZenroLin.Mobile.Controls.Xml;
	using ZenroLin.Mobile.Core;
	using ZenroLin.Mobile.DataGridExtensions;
	using ZenroLin.Mobile.Style;

	/// <summary>
	/// Displays XML data in a grid format, allows for multi select from a code table, etc.
	/// </summary>
	public class XmlDataGridControl : UserControl, IMultiValueControl
	{
		private IContainer components;

		private DataGridTableStyle dataGridTableStyle1;

		private Panel panel1;

		public Button btnAdd;

		public DataGrid dataGrid1;

		private Button button1;

		public Button btnDelete;

		public XmlDataGridControl()
		{
			this.InitializeComponent();
			this.AutoScroll = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.dataGrid1 = new DataGrid();
			this.dataGridTableStyle1 = new DataGridTableStyle();
			this.panel1 = new Panel();
			this.button1 = new Button();
			this.btnAdd = new Button();
			this.btnDelete = new Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();

			this.dataGrid1.BackgroundColor = Color.FromArgb(128, 128, 128);
			this.dataGrid1.Dock = DockStyle.Fill;
			this.dataGrid1.Location = new Point(0, 30);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new Size(240, 267);
			this.dataGrid1.TabIndex = 0;
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);

			this.panel1.Controls.Add(this.btnDelete);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Controls.Add(this.btnAdd);
			this.panel1.Dock = DockStyle.Top;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(240, 30);

			this.button1.Location = new Point(91, 4);
			this.button1.Name = "button1";
			this.button1.Size = new Size(22, 20);
			this.button1.TabIndex = 1;
			this.button1.Text = "R";
			this.button1.Visible = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);

			this.btnAdd.Location = new Point(138, 4);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new Size(72, 20);
			this.btnAdd.TabIndex = 0;
			this.btnAdd.Text = "Add New";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);

			this.btnDelete.Enabled = false;
			this.btnDelete.Location = new Point(8, 4);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new Size(66, 20);
			this.btnDelete.TabIndex = 2;
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);

			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.panel1);
			this.Name = "XmlDataGridControl";
			this.Size = new Size(240, 297);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#region IMultiValueControl
		// This component must also implement these properties, despite the fact that they are not used in the rendering process.

		/// <summary>
		/// Gets or sets the <see cref="XmlRenderControl"/> that displays the Xml data.
		/// </summary>
		public XmlRenderControl ParentXmlRenderControl
		{
			// Returns the parent only when it is an XmlRenderControl, otherwise null; the setter
			// ignores its value.
			get
			{
				return this.Parent as XmlRenderControl;
			}

			set
			{
			}
		}

		/// <summary>
		/// Holds the related data.
		/// </summary>
		private Dictionary<string, object> values;

		/// <summary>
		/// Gets or sets the list of values associated with the control.
		/// </summary>
		public Dictionary<string, object> Values
		{
			get
			{
				return this.values;
			}

			set
			{
				this.values = value;
			}
		}

		/// <summary>
		/// Re-Loads the values of the component.  This method is not used, it is only here to support the interface.
		/// </summary>
		public void ReloadValues()
		{
		}
		#endregion 

		private void CustomDataGrid_Load(object sender, EventArgs e)
		{
			this.Load();
		}

		/// <summary>
		/// Safe to repeat, as the hidden "R" button does: the table style is added once and its
		/// column styles are cleared before rebuilding, so columns are not duplicated.
		/// </summary>
		public void Load()
		{
			try
			{
				// The finally block clears IsLoading and sets IsLoaded even after a handled
				// exception, so IsLoaded means a load ran, not that it succeeded.
				this.IsLoading = true;

				// The grid applies a table style only when its MappingName matches the bound
				// table's name.
				this.dataGridTableStyle1.MappingName = this.DataTable.TableName;
				if (!this.dataGrid1.TableStyles.Contains(this.dataGridTableStyle1))
				{
					this.dataGrid1.TableStyles.Add(this.dataGridTableStyle1);
				}
				this.dataGridTableStyle1.GridColumnStyles.Clear();

				if (this.PreferredRowHeight > 0)
				{
					this.dataGrid1.PreferredRowHeight = this.PreferredRowHeight;
				}

				int fontSize = 8;
				// With no FontSize attribute on the root "Form" element the font stays at 8
				// points; a value of "10" gives a 10-point serif font.
				XmlAttribute fontSizeAttribute = this.XmlDocument.SelectSingleNode("Form").Attributes["FontSize"];
				if (fontSizeAttribute != null)
				{
					fontSize = Convert.ToInt32(fontSizeAttribute.Value);
				}

				this.Font = new Font(FontFamily.GenericSerif, fontSize, FontStyle.Regular);

				var nodes = this.XmlDocument.DocumentElement.SelectNodes("Control");

				var xmlElements = new List<XmlElement>(nodes.Cast<XmlElement>());

				int counter = 0;
				foreach (XmlElement node in xmlElements)
				{
					// Each element gets its index and the total element count.
					TagInfo tag = new TagInfo(node, counter, false, xmlElements.Count);

					// Get the Type name and create an instance of it
					var obj = (DataGridCustomColumnBase)Activator.CreateInstance(Assembly.Load(tag.Assembly).GetType(tag.Type));

					obj.Owner = this.dataGrid1;
					obj.HeaderText = tag.Title;
					obj.MappingName = tag.Name;
					obj.AlternatingBackColor = SystemColors.ControlLight;
					obj.Alignment = HorizontalAlignment.Left;
					if (tag.Width.HasValue)
					{
						// Width is a percentage of the grid's width, using integer division: a
						// 240-pixel grid with Width 25 gives 240 * 25 / 100 = 60 pixels. Without a
						// Width the column keeps its default.
						obj.Width = this.dataGrid1.Width * tag.Width.Value / 100;
					}

					obj.NullText = tag.NullText;

					this.dataGridTableStyle1.GridColumnStyles.Add(obj);

					// The hosted editor depends on the column type: an up-down is limited to 0
					// through 100000, a combo box is bound from the tag and disabled when
					// read-only, and an image column shows a camera icon.
					if (obj is DataGridCustomUpDownColumn)
					{
						NumericUpDown hostedControl = (NumericUpDown)obj.HostedControl;
						hostedControl.Minimum = 0;
						hostedControl.Maximum = 100000;
					}
					else if (obj is DataGridCustomComboBoxColumn)
					{
						ComboBox hostedControl = (ComboBox)obj.HostedControl;
						tag.BindComboBox(hostedControl);
						hostedControl.Enabled = !tag.ReadOnly;
					}
					else if (obj is DataGridCustomImageColumn)
					{
						PictureBox hostedControl = (PictureBox)obj.HostedControl;
						hostedControl.Image = StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.camera64.png", true);
					}

					counter++;
				}

				// Bound once the columns are there: Mono's DataGrid shows only the columns its
				// table style has when the data source is set.
				this.dataGrid1.DataSource = this.DataTable;
			}
			catch (Exception x)
			{
				x.HandleException();
			}
			finally
			{
				this.IsLoading = false;
				this.IsLoaded = true;
			}
		}

		public string XmlForm { get; set; }

		public int PreferredRowHeight { get; set; }

		public bool IsLoading { get; set; }

		public bool IsLoaded { get; set; }

		public string TableName { get; set; }

		public IWorkItem ParentWorkItem { get; set; }

		public XmlDocument XmlDocument { get; set; }

		public DataTable DataTable { get; set; }

		private void btnAdd_Click(object sender, EventArgs e)
		{
			try
			{
				IDataTable tableWorkItem = this.ParentWorkItem as IDataTable;
				// Add does nothing when the parent work item is not an IDataTable.
				if (tableWorkItem != null)
				{
					tableWorkItem.NewRow();
					// Selects the last row of the default view, the row just added when the view
					// is unsorted.
					this.dataGrid1.CurrentRowIndex = this.DataTable.DefaultView.Count - 1;
				}
			}
			catch (Exception x)
			{
				x.HandleException();
			}			
		}

		private void button1_Click(object sender, EventArgs e)
		{
			try
			{
				this.Load();		
			}
			catch (Exception x)
			{
				x.HandleException();
			}
		}

		private void dataGrid1_CurrentCellChanged(object sender, EventArgs e)
		{
			this.EnsureDeleteButton();
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			try
			{
				// CurrentRowIndex indexes the default view, so the row removed is the one shown at
				// that grid position.
				this.DataTable.DefaultView[this.dataGrid1.CurrentRowIndex].Delete();
				this.EnsureDeleteButton();
			}
			catch (Exception x)
			{
				x.HandleException();
			}
		}

		private void EnsureDeleteButton()
		{
			try
			{
				// CurrentRowIndex is -1 when the grid has no current row, which disables Delete.
				this.btnDelete.Enabled = this.dataGrid1.CurrentRowIndex >= 0;
			}
			catch (Exception x)
			{
				x.HandleException();
			}
		}
	}
}
