/*
 * Filters keys for numeric text boxes in two steps. The KeyDown handler decides from the key and
 * the box's format flags whether to reject it, and for a rejected key may pick a substitute from
 * the number-pad mapping; both results are kept on the control. The KeyPress handler for the same
 * key then swallows a rejected key and appends any substitute, so KeyDown must run first.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls.Xml;
using System.Linq;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Controls
{
    public static class IValidateKeyPressExtensionMethods
    {
        public static void IValidateKeyPress_KeyDown(this IValidateKeyPress ctrl, Object sender, KeyEventArgs e) 
        {
            var taginfo = (sender as TextBoxBase).Tag as TagInfo;

            if ((taginfo.FormatType & enumFormatType.Numeric) == enumFormatType.Numeric)
            {
                // Reset for each key so a previous rejection or substitute does not carry over.
                ctrl.NonNumberEntered = false;
                ctrl.MappedKey = string.Empty;


                // Digits from the top row or number pad and Backspace pass; any other key is
                // rejected unless a rule below lets it through.
                if (e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9)
                {
                    if (e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9)
                    {
                        if (e.KeyCode != Keys.Back)
                        {
                            ctrl.NonNumberEntered = true;
                        }
                    }
                }

                string currentText = string.Empty;

                if (sender is TextBox)
                {
                    currentText = (sender as TextBox).Text;
                }

                //decimal point and only one is in the field
                if ((taginfo.FormatType & enumFormatType.Decimal) == enumFormatType.Decimal && ((e.KeyValue == 190) && !currentText.Contains('.')))
                {
                    ctrl.NonNumberEntered = false;
                }

                //int comma
                if ((taginfo.FormatType & enumFormatType.IntComma) == enumFormatType.IntComma && e.KeyValue == 188)
                {
                    ctrl.NonNumberEntered = false;
                }

                // Holding Alt alone rejects the key, even a digit or an allowed separator.
                if (e.Modifiers == Keys.Alt)
                {
                    ctrl.NonNumberEntered = true;
                }

                //mapped key 
                if (ctrl.NonNumberEntered)
                {
                    // Only rejected keys are looked up, so a digit is never replaced.
                    if (!string.IsNullOrEmpty(AppConfig.NumPadMapping))
                    {
                        if (AppConfig.NumPadMappingLookup.ContainsKey(e.KeyCode))
                        {
                            ctrl.MappedKey = AppConfig.NumPadMappingLookup[e.KeyCode];
                        }
                    }
                }
            }
        }

        public static void IValidateKeyPress_KeyPress(this IValidateKeyPress ctrl, Object sender, KeyPressEventArgs e) 
        {
            if (ctrl.NonNumberEntered)
            {
                e.Handled = true;

                // The substitute goes at the end of the text, not at the caret, and the caret is
                // moved after it.
                if (!string.IsNullOrEmpty(ctrl.MappedKey))
                {
                    (sender as TextBoxBase).Text += ctrl.MappedKey;
                    (sender as TextBoxBase).SelectionStart = (sender as TextBoxBase).Text.Length;
                }
            }
        }
    }
}
