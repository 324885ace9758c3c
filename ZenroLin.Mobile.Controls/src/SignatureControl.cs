/*
 * Hosts a signature form whose fields come from an XML layout rendered by signatureXML, with an
 * optional OK/Cancel button bar beneath it. Every field property finds its control by Name among
 * signatureXML's child controls. Those properties therefore only work after one of the Load
 * overloads has rendered a document that contains controls with those names. OK runs Validate
 * before raising OKClicked, and Values gathers the four field texts into one dictionary for the
 * host.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using System.ComponentModel;
using ZenroLin.Mobile.Controls.Xml;
using System.Drawing;
using System.Xml;


namespace ZenroLin.Mobile.Controls
{
    public class SignatureControl : UserControl
    {
        /// <summary>
        /// Raised by the OK button only when a handler is attached and Validate returns true.
        /// </summary>
        public event EventHandler OKClicked;
        /// <summary>
        /// When no handler is attached, the Cancel button hides the control instead of raising
        /// anything.
        /// </summary>
        public event EventHandler CancelClicked;

        /// <summary>
        /// Returns the same dictionary instance on every read, cleared and refilled with the
        /// current field texts. A reference kept from an earlier read therefore changes with the
        /// next read.
        /// </summary>
        public Dictionary<string, object> Values
        {
            get
            {
                if (this.values != null)
                {
                    this.values.Clear();
                }
                else
                {
                    values = new Dictionary<string, object>();
                }

                values.Add("SignatureBy", this.SignatureBy);
                values.Add("SignatureData", this.SignatureData);
                values.Add("EmployeeNumber", this.EmployeeNumber);
                values.Add("Designation", this.Designation);

                return values;
            }
        }

        public SignatureControl() 
            : this(true)
        {
        }

        public SignatureControl(bool showButtons)
        {
            InitializeComponent();
            // With the bar hidden, neither OKClicked nor CancelClicked can be raised from the
            // buttons.
            if (!showButtons)
            {
                pnlButtons.Visible = false;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (this.CancelClicked != null)
                this.CancelClicked(sender, e);
            else
                this.Visible = false;
        }

        /// <summary>
        /// Renders the built-in signature layout resource. The string overload resolves another
        /// file name through StyleManager, and both end in Load(XmlDocument).
        /// </summary>
        public void Load()
        {
            this.Load(StyleManager.GetXmlRenderDocument("ZenroLin.Mobile.WorkItems.Signature.Signature.xml"));
        }

        public void Load(XmlDocument document)
        {
            signatureXML.LoadXml(document);
        }

        public void Load(string xmlFile)
        {
            this.Load(StyleManager.GetXmlRenderDocument(xmlFile));
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Short-circuits: with no OKClicked handler, Validate is not even run and the click
            // does nothing.
            if (this.OKClicked != null && Validate())
                this.OKClicked(sender, e);
        }

        public string ValidationError
        {
            get;
            set;
        }

        /// <summary>
        /// Checks the signature drawing first and then the Signature By text. A missing field is
        /// tinted pink, and a field tinted pink earlier is set back to white once it is filled. The
        /// second check runs last, so its message wins: with both empty, ValidationError ends as
        /// "Signature By is Required" (or the TagInfo title) and focus goes to that textbox.
        /// </summary>
        public bool Validate()
        {
            ValidationError = "";
            bool status = true;
            if (string.IsNullOrEmpty(SignatureData))
            {
                ValidationError = "Signature is Required";
                SignatureDataControl.BackColor = Color.Pink;
                status = false;
            }
            else if (SignatureDataControl.BackColor == Color.Pink)
            {
                SignatureDataControl.BackColor = Color.White;
            }

            if (string.IsNullOrEmpty(SignatureBy))
            {
                string tagName = "Signature By";
                // The label in the message comes from the textbox's TagInfo title when the layout
                // attached one.
                if (SignatureByControl.Tag is TagInfo)
                {
                    tagName = ((TagInfo)SignatureByControl.Tag).Title;
                }

                ValidationError = tagName + " is Required";
                SignatureByControl.BackColor = Color.Pink;
                SignatureByControl.Focus();
                status = false;
            }
            else if (SignatureByControl.BackColor == Color.Pink)
            {
                SignatureByControl.BackColor = Color.White;
            }

            return status;
        }

        /// <summary>
        /// Getters return null when the layout has no control of that name. Setters dereference the
        /// found control directly, so they need it to exist.
        /// </summary>
        public string SignatureData
        {
            get
            {
                return signatureXML.Controls.ToEnumarable().Where(p => p.Name == "SignatureData").Select(p => p.Text).FirstOrDefault();
            }
            set
            {
                signatureXML.Controls.ToEnumarable().Where(p => p.Name == "SignatureData").FirstOrDefault().Text = value;
            }
        }

        public string SignatureBy
        {
            get
            {
                return signatureXML.Controls.ToEnumarable().Where(p => p.Name == "SignatureBy").Select(p => p.Text).FirstOrDefault();
            }
            set
            {
                // Null is stored as an empty string, unlike the SignatureData setter, which
                // assigns the value as given.
                signatureXML.Controls.ToEnumarable().Where(p => p.Name == "SignatureBy").FirstOrDefault().Text = value == null ? string.Empty : value;
            }
        }

        public string EmployeeNumber
        {
            get
            {
                return signatureXML.Controls.ToEnumarable().Where(p => p.Name == "EmployeeNumber").Select(p => p.Text).FirstOrDefault();
            }
            set
            {
                signatureXML.Controls.ToEnumarable().Where(p => p.Name == "EmployeeNumber").FirstOrDefault().Text = value == null ? string.Empty : value;
            }
        }

        public string Designation
        {
            get
            {
                return signatureXML.Controls.ToEnumarable().Where(p => p.Name == "Designation").Select(p => p.Text).FirstOrDefault();
            }
            set
            {
                signatureXML.Controls.ToEnumarable().Where(p => p.Name == "Designation").FirstOrDefault().Text = value == null ? string.Empty : value;
            }
        }

        /// <summary>
        /// These casts assume the layout made SignatureBy a TextBox and SignatureData a
        /// DrawControl.
        /// </summary>
        public TextBox SignatureByControl
        {
            get
            {
                return (TextBox)signatureXML.Controls.ToEnumarable().Where(p => p.Name == "SignatureBy").FirstOrDefault();
            }
        }

        public DrawControl SignatureDataControl
        {
            get
            {
                return (DrawControl)signatureXML.Controls.ToEnumarable().Where(p => p.Name == "SignatureData").FirstOrDefault();
            }
        }

        public bool Print
        {
            get
            {
                // Yields false when the layout has no Print control.
                return signatureXML.Controls.ToEnumarable().Where(p => p.Name == "Print").Select(p => ((CheckBox)p).Checked).FirstOrDefault();
            }
        }

        public Image SignatureImage
        {
            get
            {
                return signatureXML.Controls.ToEnumarable().Where(p => p.Name == "SignatureData").Select(p => ((DrawControl)p).Image).FirstOrDefault();
            }
        }

        private Dictionary<string, object> values;

        /// <summary>
        /// Only the signer name and the drawing are reset; EmployeeNumber and Designation keep
        /// their text.
        /// </summary>
        public void Clear()
        {
            this.SignatureByControl.Text = "";
            this.SignatureDataControl.Text = "";
        }

        /// <summary>
        /// Runs the same two checks as Validate, but with no colouring, focus change or message.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(this.SignatureBy) && !string.IsNullOrEmpty(this.SignatureData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private Button btnCancel;
        private Button btnOK;
        public Panel pnlButtons;
        private XmlRenderControl signatureXML;

        /// <summary>
        /// Lays out the render control to fill the area above a 31-pixel button panel docked at the
        /// bottom, and wires the Click handlers of the two buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.signatureXML = new ZenroLin.Mobile.Controls.Xml.XmlRenderControl();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 266);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(240, 31);
            this.btnCancel.Location = new System.Drawing.Point(87, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 20);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnOK.Location = new System.Drawing.Point(165, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 20);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.signatureXML.Dock = System.Windows.Forms.DockStyle.Fill;
            this.signatureXML.Location = new System.Drawing.Point(0, 0);
            this.signatureXML.Name = "signatureXML";
            this.signatureXML.Size = new System.Drawing.Size(240, 266);
            this.signatureXML.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.signatureXML);
            this.Controls.Add(this.pnlButtons);
            this.Name = "SignatureControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
