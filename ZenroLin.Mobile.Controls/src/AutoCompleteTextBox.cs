/*
 * Turns a TextBox into an autocomplete field whose suggestion list is a separate popup control
 * added to the same parent, so it can be positioned below the box in shared parent coordinates.
 * Key presses and text edits drive the popup: editing shows or refreshes it, arrows move through
 * it, Enter/Tab ask it to select, and Escape hides it. The popup reports a choice back through
 * OnSelected, which stores SelectedItem and raises Selected. Validate uses IsSelected only when
 * Required is set, so a required field passes only while its text still equals the chosen item's
 * Display.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ZenroLin.Mobile.Controls
{
    public class AutoCompleteTextBox : TextBox, IValidate
    {
        /// <summary>
        /// Backing delegates for the custom events; OnSelected and OnEnter raise them only when a
        /// handler is attached.
        /// </summary>
        private EventHandler _selected;
        private EventHandler _enter;

        /// <summary>
        /// Popup created in the constructor and placed into the parent in OnParentChanged; MaxItems
        /// reads and writes through it.
        /// </summary>
        private AutoCompleteTextboxInternal autoCompleteBox;

        [DllImport("coredll.dll")]
        public static extern IntPtr SetParent(IntPtr hChild, IntPtr hParent);

        public event EventHandler Selected
        {
            add { _selected += value; }
            remove { _selected -= value; }
        }

        public event EventHandler Enter
        {
            add { _enter += value; }
            remove { _enter -= value; }
        }

        public List<AutoCompleteItem> AutoCompleteItems { get; set; }

        /// <summary>
        /// When null, ShowPopup sizes the popup to the textbox's own width.
        /// </summary>
        public int? AutoCompleteWidth { get; set; }

        public bool Required { get; set; }
        public bool CleverFilter { get; set; }

        public int MaxItems
        {
            get { return autoCompleteBox.MaxItems; }
            set { autoCompleteBox.MaxItems = value; }
        }

        /// <summary>
        /// Set only by OnSelected and not cleared when the text is edited; IsSelected compares it
        /// with Text to catch stale selections.
        /// </summary>
        public AutoCompleteItem SelectedItem { get; set; }

        public AutoCompleteTextBox()
        {
            // Lets Enter and Tab reach OnKeyDown instead of being taken by the form for
            // default-button or focus handling.
            AcceptsReturn = true;
            AcceptsTab = true;

            AutoCompleteItems = new List<AutoCompleteItem>();

            autoCompleteBox = new AutoCompleteTextboxInternal(this);
            autoCompleteBox.Visible = false;

            // Must come after the popup is created, because MaxItems forwards to it.
            MaxItems = 8;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (Parent != null)
            {
                // Both controls share a parent, so the Location set in ShowPopup lands directly
                // under the textbox.
                Parent.Controls.Add(autoCompleteBox);
            }

            autoCompleteBox.Reload();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Keeps the popup open when focus has moved into it, so choosing from the list does
            // not close it first.
            if (!autoCompleteBox.ACFocus)
            {
                autoCompleteBox.Hide();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only the default branch calls base.OnKeyDown, so KeyDown subscribers never see the
            // keys handled here.
            switch (e.KeyCode)
            {
                case Keys.Enter:
                case Keys.Tab:
                    // Enter and Tab always raise Enter after asking the popup to select, whether
                    // or not a suggestion was highlighted.
                    autoCompleteBox.SelectItem();
                    OnEnter();
                    break;

                case Keys.Up:
                    autoCompleteBox.Show();
                    autoCompleteBox.Up();
                    break;

                case Keys.Down:
                    autoCompleteBox.Show();
                    autoCompleteBox.Down();
                    break;

                case Keys.Space:
                    // Requires Control alone; with Ctrl+Shift+Space the modifiers differ and
                    // nothing happens.
                    if (e.Modifiers == Keys.Control)
                    {
                        autoCompleteBox.Show();
                    }
                    break;

                case Keys.Escape:
                    autoCompleteBox.Hide();
                    break;

                default:
                    base.OnKeyDown(e);
                    break;
            }
        }
        
        /// <summary>
        /// Raises TextChanged and then shows or refreshes the suggestion popup.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.ShowPopup();
        }

        /// <summary>
        /// On first show, positions the popup just below the box: a textbox at (10, 40) with height
        /// 20 puts it at (10, 60). Once visible, later edits only reload it.
        /// </summary>
        private void ShowPopup()
        {
            if (!this.autoCompleteBox.Visible)
            {
                this.autoCompleteBox.Reset();
                this.autoCompleteBox.BringToFront();
                Point newLocation = this.Location;
                newLocation.Y += this.Height;
                this.autoCompleteBox.Location = newLocation;
                if (AutoCompleteWidth.HasValue)
                {
                    autoCompleteBox.Width = AutoCompleteWidth.Value;
                }
                else
                {
                    this.autoCompleteBox.Width = this.Width;
                }
                
                this.autoCompleteBox.Show();
                this.Load();                
                // Returns focus to the textbox after showing and loading the popup, so typing
                // continues there.
                this.Focus();
            }
            else
            {
                this.Load();
            }
        }

        public void HidePopup()
        {
            this.autoCompleteBox.Hide();
        }

        private void Load()
        {
            this.autoCompleteBox.Reload();
        }

        internal void OnSelected(AutoCompleteItem item)
        {
            this.SelectedItem = item;

            if (_selected != null)
                this._selected(this, EventArgs.Empty);
        }

        private void OnEnter()
        {
            if (_enter != null)
                _enter(this, EventArgs.Empty);
        }

        public bool IsSelected()
        {
            // All three must hold: with item "Apple" selected, typing "Apples" makes this false.
            return SelectedItem != null
                && !string.IsNullOrEmpty(Text)
                && this.Text == SelectedItem.Display;
        }

        public bool Validate()
        {
            if (Required)
            {
                return IsSelected();
            }
            else
            {
                // Optional fields pass even with free text that matches no item.
                return true;
            }

        }
    }

    public class SmartFilterAutoCompleteTextBox : AutoCompleteTextBox
    {
        public SmartFilterAutoCompleteTextBox()
        {
            // Only switches CleverFilter on; this control passes itself to the popup, which can
            // read it.
            CleverFilter = true;
        }
    }
}
