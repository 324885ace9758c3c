namespace ZenroLin.Mobile.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data.SqlServerCe;
	using System.Drawing;
	using System.Windows.Forms;

	using ZenroLin.Mobile.Core;
	using ZenroLin.Mobile.Style;

	/// <summary>
	/// Defines a <see cref="RadioButtonList"/> for use in XmlRenderControls
	/// </summary>
	public class RadioButtonList : System.Windows.Forms.Panel, IDirty
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RadioButtonList"/> class
		/// </summary>
		public RadioButtonList()
		{
			this.InitializeComponent();

			this.BackColor = Color.White;
			this.Inline = true;
			this.Margin = new Point(6, 6);
			this.Padding = new Point(3, 3);

			// Parent is still null here, so this setter's call to EnsureRadioButtons returns at
			// once. Buttons are built only after the control has a parent.
			this.Configuration = enumRadioButtonConfigurations.YesNoNotApplicable;
		}

		/// <summary>
		/// The component container
		/// </summary>
		private IContainer components;

		/// <summary>
		/// The text changed event handler
		/// </summary>
		private System.EventHandler textChangedEventHandler;

		/// <summary>
		/// Occurs when the value of the control may have changed
		/// </summary>
		public event System.EventHandler TextChanged
		{
			add
			{ 
				this.textChangedEventHandler += value; 
			}
			remove
			{ 
				this.textChangedEventHandler -= value; 
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the RadioButtonList control and its child controls
		/// and optionally releases the managed resources
		/// </summary>
		/// <param name="disposing">
		/// true to release both managed and unmanaged resources; false to release only unmanaged
		/// resources
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the component container
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display the options inline or in a stack
		/// </summary>
		public bool Inline
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the margin surrounding the list
		/// </summary>
		public Point Margin
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the padding surrounding each list item
		/// </summary>
		public Point Padding
		{
			get;
			set;
		}

		/// <summary>
		/// Sets the radio button configuration
		/// </summary>
		public enumRadioButtonConfigurations Configuration
		{
			get
			{
				return this.configuration;
			}

			set
			{
				this.configuration = value;
				this.EnsureRadioButtons();
			}
		}

		/// <summary>
		/// Gets or sets the list items
		/// </summary>
		public List<IListItem> Items
		{
			get
			{
				return this.items;
			}

			set
			{
				this.items = value;
				this.SuspendLayout();
				// The matching ResumeLayout is at the end of EnsureRadioButtons.
				this.Controls.Clear();
				this.EnsureRadioButtons();
			}
		}

		/// <summary>
		/// Poplulated the control with items from the LookupItem table
		/// </summary>
		/// <param name="groupName">
		/// The name of the group to use
		/// </param>
		public void PopulateFromLookupItems(string groupName)
		{
			if (!string.IsNullOrEmpty(groupName))
			{
				if (this.items == null)
				{
					this.items = new List<IListItem>();
				}

				// Apostrophes are doubled so the group name stays inside the SQL string literal,
				// e.g. O'Neil becomes O''Neil.
				List<object[]> lookupItems = DataAccess.ExecuteObjectArrayList(string.Format(QueryHelper.LookupItemsSelect, groupName.Replace("'", "''")));
				// Column 0 becomes the item Name (the value Text returns) and column 1 its
				// caption. Rows are appended to any items already present.
				lookupItems.ForEach(p => this.items.Add(new RadioButtonListItem { Name = p[0].ToString(), Text = p[1].ToString() }));
			}
		}

		/// <summary>
		/// Ensures the radio buttons match the configuration without changing the current selection
		/// </summary>
		public void EnsureRadioButtons()
		{
			if (this.Parent == null)
			{
				return;
			}

			if (this.items == null)
			{
				this.items = new List<IListItem>();
			}

			// An empty list gets Yes/No defaults named "1" and "0". The Text setter maps "True"
			// and "False" onto these names.
			if (this.items.Count == 0)
			{
				this.items.Add(new RadioButtonListItem { Name = "1", Text = "Yes" });
				this.items.Add(new RadioButtonListItem { Name = "0", Text = "No" });
				// Not Applicable ("-1") is added only while defaults are being created. Changing
				// Configuration later leaves an existing list unchanged.
				if (this.Configuration == enumRadioButtonConfigurations.YesNoNotApplicable)
				{
					this.items.Add(new RadioButtonListItem { Name = "-1", Text = "Not Applicable" });
				}
			}

			int left = this.Margin.X;
			int top = this.Margin.Y;

			Graphics g = this.CreateGraphics();
			foreach (IListItem item in this.items)
			{
				// Entries of other IListItem types are skipped and never become controls.
				if (!(item is RadioButtonListItem))
				{
					continue;
				}

				RadioButtonListItem button = (RadioButtonListItem)item;
				// Size is text size plus a scaled allowance for the radio glyph. Example: text 13
				// x 40 at scale 2 gives height 53 and width 110.
				button.Height = Convert.ToInt32(g.MeasureString(button.Text, button.Font).Height + (int)(20 * this.GetXScaleFactor()));
				button.Width = Convert.ToInt32(g.MeasureString(button.Text, button.Font).Width) + (int)(35 * this.GetXScaleFactor());

				button.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);

				button.Top = top;
				button.Left = left;

				this.Controls.Add(button);

				if (this.Inline)
				{
					// Inline entries advance left by width plus Padding.X. With Margin 6, width 75
					// and Padding 3, the second entry starts at 84.
					left = left + this.Padding.X + button.Width;
				}
				else
				{
					// Stacked entries get an extra 2-unit scaled gap on top of height plus
					// Padding.Y.
					top = top + Convert.ToInt32(2 * this.GetYScaleFactor());
					top = top + button.Height + this.Padding.Y;
				}
			}

			// Only inline layout resizes the panel. Its height becomes that of the first button.
			if (this.Inline && this.Controls.Count > 0)
			{
				this.Height = this.Controls[0].Height;
			}

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Responds to a change in the checkbox selection
		/// </summary>
		/// <param name="sender">The control that raised the event</param>
		/// <param name="e">The event arguments</param>
		private void RadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only the button that becomes checked raises the event, so one selection change fires
			// once rather than once per button.
			if (((RadioButtonListItem)sender).Checked)
			{
				this.isDirty = true;
				if (this.textChangedEventHandler != null)
				{
					this.textChangedEventHandler(this, e);
				}
			}
		}

		#region IDirty

		/// <summary>
		/// Indicates whether the value of the control has been changed
		/// </summary>
		private bool isDirty;

		/// <summary>
		/// The configuration to use for the radio list
		/// </summary>
		private enumRadioButtonConfigurations configuration;

		/// <summary>
		/// Holds the list items
		/// </summary>
		private List<IListItem> items;

		/// <summary>
		/// Gets a value indicating whether the value of the control has been changed
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return this.isDirty;
			}
		}
		#endregion

		/// <summary>
		/// Gets the text from the control
		/// </summary>
		public override string Text
		{
			get
			{
				// Every child is cast to RadioButtonListItem, so any other control type in
				// Controls throws here. With no selection, the result is empty.
				foreach (RadioButtonListItem control in this.Controls)
				{
					if (control.Checked)
					{
						return control.Name;
					}
				}

				return string.Empty;
			}

			set
			{
				foreach (RadioButtonListItem control in this.Controls)
				{
					if (control.Name == value)
					{
						control.Checked = true;
					}
				}

				// Null or empty selects Not Applicable, if that button exists.
				if (string.IsNullOrEmpty(value))
				{
					RadioButtonListItem radioButton = this.Controls.Find("-1") as RadioButtonListItem;
					if (radioButton != null)
					{
						radioButton.Checked = true;
					}
				}
				else
				{
					if (value.Equals("True", StringComparison.OrdinalIgnoreCase))
					{
						RadioButtonListItem radioButton = this.Controls.Find("1") as RadioButtonListItem;
						if (radioButton != null)
						{
							radioButton.Checked = true;
						}
					}
					else if (value.Equals("False", StringComparison.OrdinalIgnoreCase))
					{
						RadioButtonListItem radioButton = this.Controls.Find("0") as RadioButtonListItem;
						if (radioButton != null)
						{
							radioButton.Checked = true;
						}
					}
				}

				// Raised on every set, even when no button matched the value.
				if (this.textChangedEventHandler != null)
				{
					this.textChangedEventHandler(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the control is checked when in Yes/No mode
		/// </summary>
		/// <returns>True is Yes, False is No</returns>
		public bool IsChecked()
		{
			// Only "1" counts. "0", "-1" or no selection all give false.
			return this.Text == "1";
		}
	}
}
