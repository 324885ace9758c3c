/*
 * Wraps a DrawArea in a user control with a toolbar of colour, clear and undo buttons, and reports
 * edits to its host. Strokes live in the DrawArea's Points list, which Load, Clear, undo and the
 * Text property all read or replace. Text round-trips through the area's ToString and a compressed
 * Load. A mouse press on the area, a clear or an undo marks the control dirty, which raises
 * SetAsDirty. HasValue and the IRequired properties let a form check that a required drawing was
 * made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using System.Linq;

namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public class DrawControl : UserControl, IDirty, IRequired
    {
        private IContainer components;
        private Panel panel1;
        private Button btnClear;
        private Button btnGreen;
        private Button btnBlack;
        private Button btnBlue;
        private Button btnRed;
        private Button btnUndo;
        private DrawArea drawArea1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DrawControl));
            this.panel1 = new Panel();
            this.btnUndo = new Button();
            this.btnClear = new Button();
            this.btnBlue = new Button();
            this.btnRed = new Button();
            this.btnGreen = new Button();
            this.btnBlack = new Button();
            this.drawArea1 = new DrawArea();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnUndo);
            this.panel1.Controls.Add(this.btnClear);
            this.panel1.Controls.Add(this.btnBlue);
            this.panel1.Controls.Add(this.btnRed);
            this.panel1.Controls.Add(this.btnGreen);
            this.panel1.Controls.Add(this.btnBlack);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btnUndo
            // 
            this.btnUndo.BackColor = SystemColors.ActiveCaptionText;
            resources.ApplyResources(this.btnUndo, "btnUndo");
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.Click += new EventHandler(this.btnUndo_Click);
            // 
            // btnClear
            // 
            this.btnClear.BackColor = SystemColors.ActiveCaptionText;
            resources.ApplyResources(this.btnClear, "btnClear");
            this.btnClear.Name = "btnClear";
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            // 
            // btnBlue
            // 
            this.btnBlue.BackColor = Color.Blue;
            resources.ApplyResources(this.btnBlue, "btnBlue");
            this.btnBlue.Name = "btnBlue";
            this.btnBlue.Click += new EventHandler(this.btnColor_Click);
            // 
            // btnRed
            // 
            this.btnRed.BackColor = Color.Red;
            resources.ApplyResources(this.btnRed, "btnRed");
            this.btnRed.Name = "btnRed";
            this.btnRed.Click += new EventHandler(this.btnColor_Click);
            // 
            // btnGreen
            // 
            this.btnGreen.BackColor = Color.Lime;
            resources.ApplyResources(this.btnGreen, "btnGreen");
            this.btnGreen.ForeColor = Color.White;
            this.btnGreen.Name = "btnGreen";
            this.btnGreen.Click += new EventHandler(this.btnColor_Click);
            // 
            // btnBlack
            // 
            this.btnBlack.BackColor = Color.Black;
            resources.ApplyResources(this.btnBlack, "btnBlack");
            this.btnBlack.Name = "btnBlack";
            this.btnBlack.Click += new EventHandler(this.btnColor_Click);
            // 
            // drawArea1
            // 
            resources.ApplyResources(this.drawArea1, "drawArea1");
            this.drawArea1.Name = "drawArea1";
            // 
            // DrawControl
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.BackColor = SystemColors.AppWorkspace;
            this.Controls.Add(this.drawArea1);
            this.Controls.Add(this.panel1);
            this.Name = "DrawControl";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Raised every time isDirty is set to true, including when it is already true, so handlers
        /// may run more than once.
        /// </summary>
        public event EventHandler SetAsDirty;

        bool isDirty
        {
            get { return dirty; }
            set
            {
                dirty = value;
                if (dirty)
                {
                    if (SetAsDirty != null) SetAsDirty(this, EventArgs.Empty);
                }
            }
        }

        public bool IsDirty
        {
            get { return isDirty; }
        }

        public List<List<PointAndColor>> Points
        {
            get { return drawArea1.Points; }
        }

        public Image BackgroundImage
        {
            get { return drawArea1.Image; }
            set { drawArea1.Image = value; }
        }

        public Image Image { get { return this.drawArea1.GetImage(); } }
		public DrawControl()
		{
			InitializeComponent();
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			// Pen width follows the X scale factor, so a factor of 2 gives 2 pixels;
			// Convert.ToInt32 rounds halves to even, so 1.5 and 2.5 both give 2.
			this.drawArea1.LineThickness = Convert.ToInt32(1f * this.GetXScaleFactor());
			drawArea1.MouseDown += new MouseEventHandler(drawArea1_MouseDown); 
		}

		void drawArea1_MouseDown(object sender, MouseEventArgs e)
		{
			this.isDirty = true;
		}

		public void Load(PointAndColor[][] loadPoints)
		{
			drawArea1.Load(loadPoints);
		}

		public void Load(Point[][] loadPoints)
		{
			drawArea1.Load(loadPoints);
		}

		public void Load(string strPoints, bool compressed)
		{
			drawArea1.Load(strPoints, compressed);
		}

		public void Clear()
		{
			drawArea1.Clear();
		}

		public static Image ConvertToImage(string pointData, bool compressed)
		{
			return DrawArea.ConvertToImage(pointData, compressed);
		}

		public static Image ConvertToImage(string pointData)
		{
			return ConvertToImage(pointData, true);
		}

		public override string Text
		{
			get
			{
				// Rebuilds the string from the current strokes on each read, so the text field
				// only caches the last value.
				text = ToString();
				return text;
			}
			set
			{
				text = value;
				// The value is always treated as compressed point data.
				Load(value, true);
			}
		}

		public override string ToString()
		{
			return drawArea1.ToString();
		}

		string text;
		bool dirty = false;

		private void btnClear_Click(object sender, EventArgs e)
		{
			this.Clear();
			this.isDirty = true;
		}

		private void btnColor_Click(object sender, EventArgs e)
		{
			// Ink colour is taken from the clicked button's BackColor, so recolouring a button
			// changes what it draws.
			drawArea1.ForeColor = ((Button)sender).BackColor;
		}

		private void btnUndo_Click(object sender, EventArgs e)
		{
			// The control is marked dirty even when there is no stroke to remove.
			isDirty = true;
			if (drawArea1.Points.Count != 0 && drawArea1.Points.Count >= this.Points.Count)
			{
				// Removes the most recent stroke, so with 3 strokes index 2 goes, and Invalidate
				// then repaints the area without it.
				drawArea1.Points.RemoveAt(this.Points.Count - 1);
			}
			drawArea1.Invalidate();
		}

        internal void SetDirty()
        {
            this.isDirty = true;
        }

        #region IRequired Members

        public bool IsRequired { get; set; }

        public bool HasValue
        {
            // False both when there are no strokes and when every stroke holds no points.
            get { return drawArea1.Points.Any(stroke => stroke.Count > 0); }
        }

        public string RequiredMessage { get; set; }

        #endregion
    }
}
