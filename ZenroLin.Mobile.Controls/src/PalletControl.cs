/*
 * Lists pallets collected or delivered, edits them in a bottom panel, then captures a signature
 * before advancing the hosting work item form. The context menu's Collect or Deliver opens the
 * panel with the collect flag set. Edit loads the first selected row with its type locked. OK
 * validates the panel and upserts a row keyed by action text and the pallet type code kept in Tag.
 * Pallets converts rows to and from Pallet objects; row text is the action, subitem 1 is the type
 * name and subitem 2 is the quantity.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ZenroLin.Mobile;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
	/// <summary>
	/// Summary description for PalletControl.
	/// </summary>
	public class PalletControl : System.Windows.Forms.UserControl, ZenroLin.Mobile.Controls.IDirty
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MainMenu mainMenu2;
		private System.Windows.Forms.MenuItem mnuCollect;
		private System.Windows.Forms.MenuItem mnuItemDelete;
		public System.Windows.Forms.Panel pnlAdd;
		private Button btnOK;
		private NumericUpDown numericUpDownQuanity;
		private ComboBox cboPalletTypes;
		private Button btnCancel;
		private ListView lstPallets;
		private ColumnHeader colPalletType;
		private ColumnHeader colQuantity;
		private MenuItem mnuEdit;
		private MenuItem mnuDeliver;
		private ColumnHeader colAction;
		public SignatureControl SignatureControl;
		/// <summary>
		/// Set by the Collect, Deliver and Edit handlers and read by OK to choose the row's action.
		/// </summary>
		private bool collect;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.mnuCollect = new System.Windows.Forms.MenuItem();
			this.mnuDeliver = new System.Windows.Forms.MenuItem();
			this.mnuEdit = new System.Windows.Forms.MenuItem();
			this.mnuItemDelete = new System.Windows.Forms.MenuItem();
			this.mainMenu2 = new System.Windows.Forms.MainMenu();
			this.pnlAdd = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.numericUpDownQuanity = new System.Windows.Forms.NumericUpDown();
			this.cboPalletTypes = new System.Windows.Forms.ComboBox();
			this.lstPallets = new System.Windows.Forms.ListView();
			this.colAction = new System.Windows.Forms.ColumnHeader();
			this.colPalletType = new System.Windows.Forms.ColumnHeader();
			this.colQuantity = new System.Windows.Forms.ColumnHeader();
			this.SignatureControl = new SignatureControl();
			this.pnlAdd.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.Add(this.mnuCollect);
			this.contextMenu1.MenuItems.Add(this.mnuDeliver);
			this.contextMenu1.MenuItems.Add(this.mnuEdit);
			this.contextMenu1.MenuItems.Add(this.mnuItemDelete);
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// mnuCollect
			// 
			this.mnuCollect.Text = "Collect";
			this.mnuCollect.Click += new System.EventHandler(this.mnuCollect_Click);
			// 
			// mnuDeliver
			// 
			this.mnuDeliver.Text = "Deliver";
			this.mnuDeliver.Click += new System.EventHandler(this.mnuDeliver_Click);
			// 
			// mnuEdit
			// 
			this.mnuEdit.Text = "Edit";
			this.mnuEdit.Click += new System.EventHandler(this.mnuEdit_Click);
			// 
			// mnuItemDelete
			// 
			this.mnuItemDelete.Text = "Remove";
			this.mnuItemDelete.Click += new System.EventHandler(this.mnuItemDelete_Click);
			// 
			// pnlAdd
			// 
			this.pnlAdd.Controls.Add(this.btnCancel);
			this.pnlAdd.Controls.Add(this.btnOK);
			this.pnlAdd.Controls.Add(this.numericUpDownQuanity);
			this.pnlAdd.Controls.Add(this.cboPalletTypes);
			this.pnlAdd.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlAdd.Location = new System.Drawing.Point(0, 244);
			this.pnlAdd.Name = "pnlAdd";
			this.pnlAdd.Size = new System.Drawing.Size(240, 50);
			this.pnlAdd.Visible = false;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(98, 27);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(63, 20);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(167, 27);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(63, 20);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// numericUpDownQuanity
			// 
			this.numericUpDownQuanity.Location = new System.Drawing.Point(167, 3);
			this.numericUpDownQuanity.Maximum = new decimal(new int[] {
			100000,
			0,
			0,
			0});
			this.numericUpDownQuanity.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.numericUpDownQuanity.Name = "numericUpDownQuanity";
			this.numericUpDownQuanity.Size = new System.Drawing.Size(63, 22);
			this.numericUpDownQuanity.TabIndex = 4;
			this.numericUpDownQuanity.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// cboPalletTypes
			// 
			this.cboPalletTypes.Location = new System.Drawing.Point(0, 2);
			this.cboPalletTypes.Name = "cboPalletTypes";
			this.cboPalletTypes.Size = new System.Drawing.Size(161, 22);
			this.cboPalletTypes.TabIndex = 3;
			// 
			// lstPallets
			// 
			this.lstPallets.Columns.Add(this.colAction);
			this.lstPallets.Columns.Add(this.colPalletType);
			this.lstPallets.Columns.Add(this.colQuantity);
			this.lstPallets.ContextMenu = this.contextMenu1;
			this.lstPallets.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstPallets.FullRowSelect = true;
			this.lstPallets.Location = new System.Drawing.Point(0, 0);
			this.lstPallets.Name = "lstPallets";
			this.lstPallets.Size = new System.Drawing.Size(240, 244);
			this.lstPallets.TabIndex = 2;
			this.lstPallets.View = System.Windows.Forms.View.Details;
			// 
			// colAction
			// 
			this.colAction.Text = "Action";
			this.colAction.Width = 60;
			// 
			// colPalletType
			// 
			this.colPalletType.Text = "Pallet Type";
			this.colPalletType.Width = 115;
			// 
			// colQuantity
			// 
			this.colQuantity.Text = "Quantity";
			this.colQuantity.Width = 62;
			// 
			// SignatureControl
			// 
			this.SignatureControl.Visible = false;
			this.SignatureControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SignatureControl.OKClicked += new System.EventHandler(this.btnSignatureOK_Click);
			this.SignatureControl.CancelClicked += new System.EventHandler(this.btnSignatureCancel_Click);
			this.Controls.Add(this.SignatureControl);
			this.SignatureControl.BringToFront();
			// 
			// PalletControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.Controls.Add(this.lstPallets);
			this.Controls.Add(this.pnlAdd);
			this.Name = "PalletControl";
			this.Size = new System.Drawing.Size(240, 294);
			this.pnlAdd.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		public Core.IWorkItemForm WorkItemForm{
			get{
				return TopLevelControl as Core.IWorkItemForm;
			}
		}
		public ZenroLin.Mobile.Style.StyledForm StyledForm{
			get{
				return TopLevelControl as ZenroLin.Mobile.Style.StyledForm;
			}
		}
		public Color DisabledForeColor { get; set; }

		public bool IsDirty { get; set; }
		public	PalletControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			DisabledForeColor = Color.Gray;
			
		}
		/// <summary>
		/// Appends to the combo's existing items; ComboBoxItem exposes Value and Text for the value
		/// and display members.
		/// </summary>
		public	List<Core.ComboBoxItem> PalletTypes{
			set{
				cboPalletTypes.ValueMember = "Value";
				cboPalletTypes.DisplayMember = "Text";
				cboPalletTypes.Items.AddRange(value);
			}
		}

		public List<Pallet> Pallets{
			get{
				List<Pallet> ret = new List<Pallet>();
				lstPallets.Items.ForEach(p=>{
					ret.Add(Pallet.ToPallet(p));
				});
				return ret;
			}
			set{
				// Each pallet is upserted, so rows not in the list stay and matching rows take the
				// new quantity.
				value.ForEach(p=>AddEditPallets(p.Collected,p.PalletTypeCode,p.PalletTypeName,p.Quantity));
			}
		}

		private void	contextMenu1_Popup(object sender,EventArgs e)
		{
			// A selection enables Edit and Remove and disables Collect and Deliver; with no
			// selection it is the reverse.
			mnuItemDelete.Enabled = mnuEdit.Enabled = lstPallets.SelectedIndices.Count >= 1;
			mnuCollect.Enabled = mnuDeliver.Enabled = !mnuEdit.Enabled;
		}

		private void mnuDeliver_Click(object sender, EventArgs e)
		{
			collect = false;
			cboPalletTypes.Enabled = true;
			pnlAdd.Visible =true;
		}

		private void mnuCollect_Click(object sender, EventArgs e)
		{
			collect = true;
			cboPalletTypes.Enabled = true;
			pnlAdd.Visible = true;
		}

		private	void	mnuItemDelete_Click(object sender, EventArgs e)
		{
			// Removes from the highest index down on a snapshot, so earlier removals don't shift
			// later indices; for example, with 1 and 3 selected, removing 1 first would move 3 to
			// 2.
			foreach(int index in lstPallets.SelectedIndices.Cast<int>().OrderByDescending(i => i).ToList())
			{
				IsDirty = true;
				lstPallets.Items.RemoveAt(index);
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			OK();
		}

		private void OK()
		{
			if (!cboPalletTypes.IsSelected())
			{
				Core.MessageBox.Show("Please Select a Pallet Type");
				return;
			}
			if (numericUpDownQuanity.Value == 0)
			{
				Core.MessageBox.Show("Please specify a Quantity");
				return;
			}
			IsDirty=true;
			var item = cboPalletTypes.SelectedComboBoxItem();
			AddEditPallets(collect,item.Value, item.Text, (int)numericUpDownQuanity.Value);
			pnlAdd.Visible = false;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			pnlAdd.Visible = false;
		}
	
		protected void AddEditPallets(bool collected,string palletTypeCode, string palletTypeName, int quantity)
		{
			// A row matches on both action text and type code. A match only gets its quantity
			// replaced; for example, Collected P1 with quantity 4, followed by OK with quantity 2,
			// shows 2, and the name column is kept.
			var item = lstPallets.Items.FirstOrDefault(p=>p.Text == (collected?"Collected":"Delivered") && p.Tag.ToString() == palletTypeCode);
			if (item == null)
			{
				item = new ListViewItem() { Text = collected ? "Collected" : "Delivered", Tag = palletTypeCode };
				item.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = palletTypeName });
				item.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = quantity.ToString() });
				lstPallets.Items.Add(item);
			}
			else
			{
				item.SubItems[2].Text = quantity.ToString();
			}
		}

		private void mnuEdit_Click(object sender, EventArgs e)
		{
			// Only the first selected row is loaded, because of the break. The locked combo keeps
			// the same key, so OK updates that row.
			foreach(int index in lstPallets.SelectedIndices)
			{
				collect = Pallet.IsCollected(lstPallets.Items[index]);
				cboPalletTypes.Enabled = false;
				cboPalletTypes.SelectByValue(Convert.ToString(lstPallets.Items[index].Tag));
				numericUpDownQuanity.Value = Convert.ToInt32(lstPallets.Items[index].SubItems[2].Text);
				pnlAdd.Visible = true;
				break;
			}
		}

		public void CaptureSignature()
		{
			// A panel still open is committed through OK before the signature view replaces the
			// list.
			if (pnlAdd.Visible)
				OK(); 
			SignatureControl.Visible = true;
			SignatureControl.SignatureByControl.Focus();
			pnlAdd.Visible = lstPallets.Visible = false;
		}
	
		private void btnSignatureCancel_Click(object sender, EventArgs e)
		{
			SignatureControl.Visible = false;
			lstPallets.Visible = true;
		}

		private void btnSignatureOK_Click(object sender, EventArgs e)
		{
			// Both a signature and a signee name are required before the control is marked dirty
			// and the form advances.
			if (string.IsNullOrEmpty(SignatureControl.SignatureData))
			{
				Core.MessageBox.Show("The Signature is required.");
				return;
			}
			if (string.IsNullOrEmpty(SignatureControl.SignatureBy))
			{
				SignatureControl.SignatureByControl.TryFocus();
				Core.MessageBox.Show("The Signee Name is required.");
				return;
			}
			IsDirty = true;
			// WorkItemForm is an as-cast of TopLevelControl, so the control must sit on a form
			// implementing Core.IWorkItemForm.
			WorkItemForm.Next();
		}
		
		public void LoadTest()
		{
			PalletTypes = new List<Core.ComboBoxItem>(new Core.ComboBoxItem[]{
				new Core.ComboBoxItem(){ Text = "Pallet 1", Value="P1"},
				new Core.ComboBoxItem(){ Text = "Pallet 2", Value="P2"},
			});
			// These Pallets leave Collected false, so they show as Delivered rows.
			Pallets = new List<Pallet>(new Pallet[]{
				new Pallet(){PalletTypeCode="P1",PalletTypeName ="Pallet 1", Quantity=4},
				new Pallet(){PalletTypeCode="P2",PalletTypeName ="Pallet 2", Quantity=2},
			});
		}

		public void Load()
		{
			// A disabled control greys its list with DisabledForeColor, which the constructor sets
			// to gray.
			if (!Enabled)
			{
				lstPallets.ForeColor = DisabledForeColor;
			}
		}

		#region Pallet Helper

		public	class Pallet
		{
			public	bool Collected{get;set;}
			public	string PalletTypeCode{get;set;}
			public	string PalletTypeName{get;set;}
			public	int Quantity{get;set;}
			/// <summary>
			/// Reverses the row layout; the quantity text must parse as an integer.
			/// </summary>
			public	static	Pallet	ToPallet(ListViewItem item)
			{
				return new Pallet(){ 
								Collected=IsCollected(item),
								PalletTypeCode = Convert.ToString(item.Tag),
								PalletTypeName = item.SubItems[1].Text,
								Quantity = Convert.ToInt32(item.SubItems[2].Text),
							};
			}
			public	static bool IsCollected(ListViewItem	item)
			{
				// The comparison ignores case, so any casing of "Collected" counts as a
				// collection.
				return "Collected".Equals(item.Text,StringComparison.InvariantCultureIgnoreCase);
			}
		}

		#endregion
	}
}
