/*
 * Keeps a date that can be absent by putting a DateTimePicker inside a bordered UserControl. While
 * there is no date, the inner picker is hidden and disabled, and a click on the empty control
 * fills in a date and shows the picker. The private dateTime field holds the value, and
 * SetVisible(false) always sets it to null, so a hidden picker means no value. Changes in the
 * inner picker go through OnDateTimeValueChanged, which copies the date back and raises
 * NullableDateTimeValueChanged unless the one-shot bSuppressEvent flag is set. Only the first
 * Value assignment after construction may store null.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace ZenroLin.Mobile.Controls
{
    public class NullableDateTimePicker : UserControl
    {
        private IContainer components;
        private DateTimePicker DateTimePicker;

        private NullableDateTimeValueChangedEvent NullableDateTimeValueChangedEvent;

        [EditorBrowsable(EditorBrowsableState.Always)]
        public event NullableDateTimeValueChangedEvent NullableDateTimeValueChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { NullableDateTimeValueChangedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { NullableDateTimeValueChangedEvent -= value; }
        }




        public NullableDateTimePicker()
        {
            // need this to keep the internal value from being forced to a real date.
            this.IsInitializing = true;
            InitializeComponent();
            // Starts hidden with no date, so Value is null and Text is empty until Value, Text or
            // a click supplies one.
            SetVisible(false);
        }

        /// <summary>
        /// True from construction until the first Value assignment finishes, which sends that one
        /// assignment through the branch that accepts null.
        /// </summary>
        private bool IsInitializing;

        private void SetVisible(bool isVisible)
        {
            DateTimePicker.Enabled = DateTimePicker.Visible = isVisible;

            if (isVisible == false)
            {
                // Hiding always clears the date, and that is how an empty Text clears the control.
                this.dateTime = null;
            }
        }

        /// <summary>
        /// One-shot flag: OnDateTimeValueChanged skips a single notification while it is set and
        /// then clears it.
        /// </summary>
        private bool bSuppressEvent;
        /// <summary>
        /// Wired to the control's own Click, which the user can reach while the inner picker is
        /// hidden. An existing date is kept, and a missing one becomes the current time.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            bSuppressEvent = false;
            if (!this.dateTime.HasValue)
            {
                // bSuppressEvent has just been cleared, so if this changes the picker's value, the
                // inner ValueChanged raises NullableDateTimeValueChanged with the new date.
                this.DateTimePicker.Value = DateTime.Now;
            }
            dateTime = this.DateTimePicker.Value;

            SetVisible(true);
        }

        public override string ToString()
        {
            return this.Text;
        }

        private DateTime? dateTime;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public DateTime? Value
        {
            get
            {
                // We have to pretend to have a value whilst in design mode

                if (this.Site != null && this.Site.DesignMode)
                {
                    return DateTime.Now;
                }
                return dateTime;
            }
            set
            {
                if (this.IsInitializing == true)
                {
                    // The first value assigned is stored without raising the change event; a
                    // non-null value shows the picker, a null one leaves it hidden.
                    this.bSuppressEvent = true;
                    if (value.HasValue == true)
                    {
                        DateTimePicker.Value = value.Value;
                    }
                    dateTime = value;
                    SetVisible(value.HasValue);
                    this.IsInitializing = false;
                    return;
                }

                if (value.HasValue == true)
                {
                    dateTime = value;
                    DateTimePicker.Value = dateTime.Value;
                    SetVisible(true);
                }

                else
                {
                    // After the first assignment a null value is rejected, so code that needs to
                    // clear the date sets Text to string.Empty.
                    throw new ArgumentException("Value must be DateTime, a string containing datetime, or DBNull");
                }
            }
        }

        /// <summary>
        /// Handles the inner picker's ValueChanged so that dateTime always matches what the picker
        /// shows.
        /// </summary>
        private void OnDateTimeValueChanged(object sender, EventArgs e)
        {
            dateTime = DateTimePicker.Value;

            if (NullableDateTimeValueChangedEvent != null && bSuppressEvent == false)
            {
                NullableDateTimeValueChangedEvent(this, dateTime);
            }
            // Cleared after every change, so suppression covers at most one notification.
            bSuppressEvent = false;

        }


        public bool ShowUpDown
        {
            get
            {
                return this.DateTimePicker.ShowUpDown;
            }
            set
            {
                this.DateTimePicker.ShowUpDown = value;
            }
        }

        public string CustomFormat
        {
            get
            {
                return this.DateTimePicker.CustomFormat;
            }

            set
            {
                this.DateTimePicker.CustomFormat = value;
            }
        }


        public DateTimePickerFormat Format
        {
            get
            {
                return this.DateTimePicker.Format;
            }

            set
            {
                this.DateTimePicker.Format = value;
            }
        }

        public DateTime MaxDate
        {
            get
            {
                return this.DateTimePicker.MaxDate;
            }

            set
            {
                this.DateTimePicker.MaxDate = value;
            }
        }

        public DateTime MinDate
        {
            get
            {
                return this.DateTimePicker.MinDate;
            }

            set
            {
                this.DateTimePicker.MinDate = value;
            }
        }

        /// <summary>
        /// Empty while there is no date; otherwise the inner picker's text, shaped by Format and
        /// CustomFormat.
        /// </summary>
        public override string Text
        {
            get
            {
                if (dateTime.HasValue == false)
                {
                    return string.Empty;
                }
                else
                {
                    return DateTimePicker.Text;
                }
            }
            set
            {
                // Only an empty string clears the date. Any other string is parsed by the inner
                // picker, and the picker's resulting Value becomes the stored date.
                if (value == string.Empty)
                {
                    this.SetVisible(false);
                }
                else
                {
                    DateTimePicker.Text = value;
                    this.dateTime = DateTimePicker.Value;
                    this.SetVisible(true);
                }
            }
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NullableDateTimePicker));
            this.DateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SuspendLayout();
            // 
            // DateTimePicker
            // 
            resources.ApplyResources(this.DateTimePicker, "DateTimePicker");
            this.DateTimePicker.Name = "DateTimePicker";
            this.DateTimePicker.ValueChanged += new System.EventHandler(this.OnDateTimeValueChanged);
            // 
            // NullableDateTimePicker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.DateTimePicker);
            this.Name = "NullableDateTimePicker";
            resources.ApplyResources(this, "$this");
            this.Click += new System.EventHandler(this.OnClick);
            this.ResumeLayout(false);

        }
    }
}
