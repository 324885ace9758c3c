/*
 * Lists server messages as rows of sent date and body: first the rows returned by the messages
 * query, then each message that ClientSyncAgent.Current pushes while the form is open. Both paths
 * build the same kind of row, with the full body in the item's Tag and at most its first 800
 * characters in the visible column. A pushed message reaches ReceivedMessage directly when it
 * arrives on the UI thread, or through Invoke from any other thread. Enter, the 1 key or the Open
 * menu item shows the first selected message in full, and closing the form ends the subscription.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

// ZenroLin
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Sync;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// Inbox listing stored messages and appending messages pushed while it is open.
    /// </summary>
    public class PushMessageForm : StyledForm
	{
        #region Fields
        private delegate void MessageReceivedDelegate(string message, DateTime sent);
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.ListView lstvMessages;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.MenuItem mnuClose;

		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.StatusBar statusBar1;
        private MenuItem mnuMessages;
        /// <summary>
        /// Targets ReceivedMessage rather than Current_MessageReceived, so the invoked call updates
        /// the list at once instead of checking InvokeRequired a second time.
        /// </summary>
        private EventHandler<MessageReceivedEventArgs> mrd;
        private System.Windows.Forms.MenuItem mnuOpen;
        #endregion

        #region Constructor(s)
        public PushMessageForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Stored messages are loaded before subscribing, so history appears above newly pushed
            // messages.
            LoadData();

            // Kept as a field so each cross-thread Invoke reuses one delegate.
            mrd = new EventHandler<MessageReceivedEventArgs>(ReceivedMessage);
            ClientSyncAgent.Current.MessageReceived += new EventHandler<MessageReceivedEventArgs>(Current_MessageReceived);
        }

        private void Current_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // MessageReceived can be raised off the UI thread. Controls are only touched on the UI
            // thread.
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until ReceivedMessage has finished on the UI
                // thread.
                this.Invoke(mrd, new object[] { sender, e });
                return;
            }

            ReceivedMessage(sender, e);
        }
        #endregion

        private void ReceivedMessage(object sender, MessageReceivedEventArgs e)
        {
            string message = e.MessageBody;

            // The message column starts empty and is filled below with the capped text.
            ListViewItem lvitem = new ListViewItem(new string[] { 
                e.Sent.ToString(),
                    ""});
            // Tag keeps the full text, while the column shows at most 800 characters. A
            // 1000-character message shows its first 800.
            lvitem.Tag = message;

            // Keep this 800-character cap in step with the one in LoadData, because both build the
            // same kind of row.
            if (message.Length > 800)
            {
                lvitem.SubItems[1].Text = message.Substring(0, 800);
            }
            else
            {
                lvitem.SubItems[1].Text = message;
            }
            // Added rows go to the end, below the stored rows and any earlier pushed messages.
            lstvMessages.Items.Add(lvitem);
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.mnuClose = new System.Windows.Forms.MenuItem();
            this.mnuMessages = new System.Windows.Forms.MenuItem();
            this.lstvMessages = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.mnuOpen = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.mnuClose);
            this.mainMenu1.MenuItems.Add(this.mnuMessages);
            // 
            // mnuClose
            // 
            this.mnuClose.Text = "Back";
            this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
            // 
            // mnuMessages
            // 
            this.mnuMessages.MenuItems.Add(this.mnuOpen);
            this.mnuMessages.Text = "Messages";
            // 
            // lstvMessages
            // 
            this.lstvMessages.CheckBoxes = true;
            this.lstvMessages.Columns.Add(this.columnHeader1);
            this.lstvMessages.Columns.Add(this.columnHeader2);
            this.lstvMessages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstvMessages.FullRowSelect = true;
            this.lstvMessages.Location = new System.Drawing.Point(0, 0);
            this.lstvMessages.Name = "lstvMessages";
            this.lstvMessages.Size = new System.Drawing.Size(240, 246);
            this.lstvMessages.TabIndex = 2;
            this.lstvMessages.View = System.Windows.Forms.View.Details;
            this.lstvMessages.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstvMessages_KeyDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Date";
            this.columnHeader1.Width = 60;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Message";
            this.columnHeader2.Width = 175;
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 246);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(240, 22);
            // 
            // mnuOpen
            // 
            this.mnuOpen.Text = "Open";
            this.mnuOpen.Click += new System.EventHandler(this.mnuOpen_Click);
            // 
            // PushMessageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.lstvMessages);
            this.Controls.Add(this.statusBar1);
            this.Menu = this.mainMenu1;
            this.Name = "PushMessageForm";
            this.Text = "Inbox";
            this.ResumeLayout(false);

        }
        #endregion

        #region Method(s)
        public void LoadData()
        {
            // Each row holds the sent date at index 0 and the body at index 1.
            System.Collections.Generic.List<object[]> messages = DataAccess.ExecuteObjectArrayList(QueryHelper.MessagesSelect);

            // Rows are appended in the order the query returns them.
            foreach (object[] message in messages)
            {
                string messageString = message[1].ToString();
                ListViewItem lvitem = new ListViewItem(new string[] { 
                    message[0].ToString(),
                    ""});
                lvitem.Tag = messageString; 
                // With a 500-character body, the column shows all of it and Tag holds the same
                // text.
                if (messageString.Length > 800)
                {
                    lvitem.SubItems[1].Text = messageString.Substring(0, 800);
                }
                else
                {
                    lvitem.SubItems[1].Text = messageString;
                }
                lstvMessages.Items.Add(lvitem);
            }

            // Requires GlobalData.CurrentUser to be set.
            statusBar1.Text = string.Format("Messages for : {0}", GlobalData.CurrentUser.UserName);
        }
        #endregion

        #region Event Handler(s)
        private void mnuClose_Click(object sender, EventArgs e)
        {
            // Closing raises OnClosed, which removes the MessageReceived subscription.
            this.Close();
        }
        #endregion

        #region Overrides
        protected override void OnClosed(System.EventArgs e)
        {
            // Unsubscribing stops the agent from calling into a closed form.
            ClientSyncAgent.Current.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(Current_MessageReceived);
            
            // The handler is removed before the base class runs, so no pushed message is added
            // while the base close runs.
            base.OnClosed(e);
        }

        private void lstvMessages_KeyDown(object sender, KeyEventArgs e)
        {
            // Either the 1 key or Enter opens the selected message.
            if (e.KeyCode == Keys.D1 || e.KeyCode == Keys.Enter)
            {
                OpenSelected();
            }
        }

        #endregion

        private void mnuOpen_Click(object sender, EventArgs e)
        {
            OpenSelected();
        }

        private void OpenSelected()
        {
            // Only the selection matters here. The list's check boxes play no part in which
            // message opens, and with nothing selected the command does nothing.
            if (lstvMessages.SelectedIndices.Count > 0)
            {
                // Shows the full text kept in Tag, rather than the column text, which is capped at
                // 800 characters.
                ZenroLin.Mobile.Core.MessageBox.Show((string)lstvMessages.Items[lstvMessages.SelectedIndices[0]].Tag,
                    "Server Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }
	}
}
