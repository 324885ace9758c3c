namespace ZenroLin.Mobile.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	/// <summary>
	/// The auto complete textbox internal.
	/// </summary>
	internal class AutoCompleteTextboxInternal : Panel
	{
		/// <summary>
		/// The DEFAULT dp i_96.
		/// </summary>
		public const float DefaultDPI = 96F;

		/// <summary>
		/// The ITEM height.
		/// </summary>
		private const float ItemHeight = 24.0f;

		/// <summary>
		/// The GW l_ style.
		/// </summary>
		private readonly int GWL_STYLE = -16;

		/// <summary>
		/// The WS_CA ption.
		/// </summary>
		private readonly uint WS_CAPTION = 0x00C00000;

		/// <summary>
		/// The WS_BOR der.
		/// </summary>
		private readonly uint WS_BORDER = 0x00800000;

		/// <summary>
		/// The WS_POP up.
		/// </summary>
		private readonly uint WS_POPUP = 0x80000000;

		/// <summary>
		/// The WS_DLG frame.
		/// </summary>
		private readonly uint WS_DLGFRAME = 0x00400000;

		/// <summary>
		/// The WS_CHI ld.
		/// </summary>
		private readonly uint WS_CHILD = 0x40000000;

		/// <summary>
		/// The SW p_ nozorder.
		/// </summary>
		private readonly uint SWP_NOZORDER = 0x0004;

		/// <summary>
		/// The SHDB_S how.
		/// </summary>
		private readonly uint SHDB_SHOW = 0x0001;

		/// <summary>
		/// The SHDB_H ide.
		/// </summary>
		private readonly uint SHDB_HIDE = 0x0002;

		/// <summary>
		/// The taskbar height.
		/// </summary>
		private static int taskbarHeight;

		private ListBox listBox1;

		/// <summary>
		/// Initializes static members of the <see cref="AutoCompleteTextboxInternal"/> class.
		/// </summary>
		static AutoCompleteTextboxInternal()
		{
			Rectangle screenRec = Screen.PrimaryScreen.Bounds;
			// Measured once per process from the primary screen. Later screen changes are not
			// reflected.
			taskbarHeight = screenRec.Height - Screen.PrimaryScreen.WorkingArea.Height;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AutoCompleteTextboxInternal"/> class.
		/// </summary>
		/// <param name="tb">
		/// The tb.
		/// </param>
		public AutoCompleteTextboxInternal(AutoCompleteTextBox tb)
		{
			this.InitializeComponent();
			this.TB = tb;
		}

		/// <summary>
		/// The s et window long.
		/// </summary>
		/// <param name="hWnd">
		/// The h wnd.
		/// </param>
		/// <param name="nIndex">
		/// The n index.
		/// </param>
		/// <param name="dwNewLong">
		/// The dw new long.
		/// </param>
		/// <returns>
		/// The set window long.
		/// </returns>
		[DllImport("coredll.dll", EntryPoint = "SetWindowLong")]
		private static extern uint SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

		/// <summary>
		/// The s et window pos.
		/// </summary>
		/// <param name="hwnd">
		/// The hwnd.
		/// </param>
		/// <param name="hwndInsertAfter">
		/// The hwnd insert after.
		/// </param>
		/// <param name="x">
		/// The x.
		/// </param>
		/// <param name="y">
		/// The y.
		/// </param>
		/// <param name="cx">
		/// The cx.
		/// </param>
		/// <param name="cy">
		/// The cy.
		/// </param>
		/// <param name="flags">
		/// The flags.
		/// </param>
		/// <returns>
		/// The set window pos.
		/// </returns>
		[DllImport("coredll.dll", EntryPoint = "SetWindowPos")]
		public static extern int SetWindowPos(
			IntPtr hwnd, 
			int hwndInsertAfter, 
			int x, 
			int y, 
			int cx, 
			int cy, 
			uint flags);

		/// <summary>
		/// The s hd one button.
		/// </summary>
		/// <param name="hwndRequester">
		/// The hwnd requester.
		/// </param>
		/// <param name="dwState">
		/// The dw state.
		/// </param>
		/// <returns>
		/// The sh done button.
		/// </returns>
		[DllImport("aygshell.dll", EntryPoint = "SHDoneButton")]
		private static extern int SHDoneButton(IntPtr hwndRequester, uint dwState);

		public AutoCompleteTextBox TB { get; set; }

		/// <summary>
		/// Defaults to 0, and Take(0) yields nothing. Until this is set positive, Reload always
		/// hides the list.
		/// </summary>
		public int MaxItems { get; set; }

		/// <summary>
		/// While true, a selection change only moves the highlight and does not copy the item into
		/// the textbox.
		/// </summary>
		public bool AutoState { get; set; }

		public bool ACFocus
		{
			// The popup counts as focused while the textbox, the panel or the list has focus.
			// Moving between them therefore does not close it.
			get { return this.Focused || this.TB.Focused || this.listBox1.Focused; }
		}

		/// <summary>
		/// The on got focus.
		/// </summary>
		/// <param name="e">
		/// The e.
		/// </param>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			this.AutoState = false;
		}

		/// <summary>
		/// The select item.
		/// </summary>
		public void SelectItem()
		{
			// Has no effect while hidden, so selection changes on a hidden list leave the textbox
			// alone.
			if (!this.Visible)
			{
				return;
			}

			var current = this.listBox1.SelectedItem as AutoCompleteItem;
			if (current != null)
			{
				this.TB.Text = current.ToString();
			}
			else
			{
				// With nothing selected, the textbox is cleared.
				this.TB.Text = string.Empty;
			}

			if (this.TB.Text.Length > 0)
			{
				this.TB.SelectionStart = this.TB.Text.Length;
			}

			if (current != null)
			{
				// Raised after Text is set, and only when an actual item was chosen.
				this.TB.OnSelected(current);
			}

			this.Hide();
		}

		/// <summary>
		/// The on lost focus.
		/// </summary>
		/// <param name="e">
		/// The e.
		/// </param>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (!this.ACFocus)
			{
				this.Hide();
			}
		}

		/// <summary>
		/// The up.
		/// </summary>
		public void Up()
		{
			// Does nothing at index 0 or when nothing is selected (-1).
			if (this.listBox1.SelectedIndex > 0)
			{
				// AutoState brackets the index change so the resulting SelectedIndexChanged does
				// not commit the item.
				this.AutoState = true;
				this.listBox1.SelectedIndex--;
				this.AutoState = false;
			}
		}

		/// <summary>
		/// The down.
		/// </summary>
		public void Down()
		{
			if (this.listBox1.SelectedIndex < this.listBox1.Items.Count - 1)
			{
				this.AutoState = true;
				this.listBox1.SelectedIndex++;
				this.AutoState = false;
			}
		}

		/// <summary>
		/// The reset.
		/// </summary>
		public void Reset()
		{
			this.listBox1.SelectedIndex = -1;
		}

		/// <summary>
		/// The clear.
		/// </summary>
		public void Clear()
		{
			this.listBox1.Items.Clear();
		}

		/// <summary>
		/// The reload.
		/// </summary>
		public void Reload()
		{
			this.Clear();

			if (!string.IsNullOrEmpty(this.TB.Text))
			{
				 List<AutoCompleteItem> list;
				// Text starting with a letter matches anywhere when CleverFilter is on: "ann"
				// finds "Joanna". Otherwise only prefixes match: "12" finds "12 High St" but not
				// "A12".
				if (this.TB.CleverFilter && char.IsLetter(this.TB.Text[0]))
				{
					// Filtering happens before Take, so the first MaxItems matches in source order
					// are kept.
					list = this.TB.AutoCompleteItems.Where(i => i.Display.ToLower().Contains(this.TB.Text.ToLower())).Take(this.MaxItems).ToList();
				}
				else
				{
					list = this.TB.AutoCompleteItems.Where(i => i.Display.StartsWith(this.TB.Text, StringComparison.OrdinalIgnoreCase)).Take(this.MaxItems).ToList();
				}

				list.ForEach(f => this.listBox1.Items.Add(f));
			}

			// Empty text or no matches hides the popup instead of showing an empty list.
			if (this.listBox1.Items.Count == 0)
			{
				this.Hide();
				return;
			}

			// Two extra rows of room are added. Example: 3 items give (3 + 2) * 24 = 120.
			this.Height = Convert.ToInt32((this.listBox1.Items.Count + 2) * ItemHeight);
		}

		#region InitializeComponent

		private void InitializeComponent()
		{
			this.listBox1 = new ListBox();
			this.SuspendLayout();

			this.listBox1.Dock = DockStyle.Fill;
			this.listBox1.Location = new Point(0, 0);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new Size(240, 72);
			this.listBox1.TabIndex = 0;
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);

			this.ClientSize = new Size(240, 80);
			this.Controls.Add(this.listBox1);
			this.Name = "AutoCompleteTextboxInternal";

			this.ResumeLayout(false);
		}

		#endregion

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!this.AutoState)
			{
				this.SelectItem();	
			}
			
			// Focus goes back to the textbox so typing continues after a pick.
			this.TB.Focus();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}
	}
}
