/*
 * Makes a "Bit1" control on the rendered form show or hide other fields. BeforeDialog runs base
 * setup first and then looks for Bit1 as a checkbox. If it is not one, BeforeDialog looks for a
 * radio list of that name and resets its configuration and items while keeping its text. Both
 * handlers follow one rule: with no Validate list in the tag, every control after Bit1 in
 * collection order follows its state; with a comma-separated list, only the named controls do, and
 * the first of them gets focus. GetChangedValues replaces a radio list's saved Bit1 value with its
 * checked state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.GenericConfirmationShowHide)]
    public class GenericConfirmationShowHideWorkItem : SelfPersistableDynamicFormWorkItem
    {
        private CheckBox chk;
        private RadioButtonList bit1Radio;

        public GenericConfirmationShowHideWorkItem()
        {
            XmlForm = "ZenroLin.Mobile.WorkItems.DynamicForms.GenericConfirmationShowHideWorkItem.xml";
        }

        public override void BeforeDialog()
        {
            base.BeforeDialog();

           // The "as" cast yields null for a Bit1 of another type, which sends setup down the
           // radio-list path.
           chk = (xmlRenderControl.Controls.Find("Bit1") as CheckBox);

            if (chk != null)
            {
                chk.CheckStateChanged += new EventHandler(chk_CheckStateChanged);
                xmlRenderControl.AddChanged(chk);
            }

            //Radiobutton
            if (chk == null)
            {
                bit1Radio = xmlRenderControl.Controls.Find("Bit1") as RadioButtonList;
                if (bit1Radio != null)
                {


                    // The text is kept before Configuration and Items are reset and assigned back
                    // after the handler is attached, so any TextChanged this raises runs the
                    // handler and sets initial visibility.
                    string text = bit1Radio.Text;

                    bit1Radio.Configuration = 0;
                    bit1Radio.Items = null;

                    bit1Radio.TextChanged += bit1Radio_TextChanged;

                    bit1Radio.Text = text;
                }
            }

        }

        void bit1Radio_TextChanged(object sender, EventArgs e)
        {

            // Without a TagInfo tag, a change has no effect on other controls.
            if (bit1Radio.Tag is TagInfo)
            {
                string validate = ((TagInfo)bit1Radio.Tag).Validate;

                if (string.IsNullOrEmpty(validate))
                {
                    bool pass = false;
                    // Depends on collection order: controls before the radio list are untouched
                    // and every later one follows it; e.g. order A, Bit1, B, C toggles B and C.
                    foreach (Control control in xmlRenderControl.Controls)
                    {
                        if (control == bit1Radio)
                        {
                            pass = true;

                        }
                        else if (pass)
                        {
                            control.Visible = bit1Radio.IsChecked();
                        }
                    }
                }
                else
                {
                    // Names are not trimmed, so "Text1, Text2" looks up " Text2" with a leading
                    // space; names that are not found are skipped.
                    string[] names = validate.Split(',');
                    for (int i = 0; i < names.Length; i++)
                    {
                        string name = names[i];
                        Control control = xmlRenderControl.Controls.Find(name);
                        if (control != null)
                        {
                            control.Visible = bit1Radio.IsChecked();
                            if (i == 0)
                            {
                                // Focus moves only when the first listed name is found; if it is
                                // missing, no control gets focus.
                                control.TryFocus();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the radio-list handler, driven by the checkbox's Checked state.
        /// </summary>
        void chk_CheckStateChanged(object sender, EventArgs e)
        {
            if (chk.Tag is TagInfo)
            {
                string validate = ((TagInfo)chk.Tag).Validate;

                if (string.IsNullOrEmpty(validate))
                {
                    bool pass = false;
                    foreach (Control control in xmlRenderControl.Controls)
                    {
                        if (control == chk)
                        {
                            pass = true;

                        }
                        else if (pass)
                        {
                            control.Visible = chk.Checked;
                        }
                    }
                }
                else
                {
                    string[] names = validate.Split(',');
                    for (int i = 0; i < names.Length; i++)
                    {
                        string name = names[i];
                        Control control = xmlRenderControl.Controls.Find(name);
                        if (control != null)
                        {
                            control.Visible = chk.Checked;
                            if (i == 0)
                            {
                                control.TryFocus();
                            }
                        }
                    }
                }
            }
        }

        protected override Dictionary<string, object> GetChangedValues(Dictionary<string, object> values)
        {
            Dictionary<string, object> result = base.GetChangedValues(values);

            // Applies only when base reported a Bit1 change and the radio-list path is in use; the
            // stored value becomes the boolean from IsChecked.
            if (result.ContainsKey("Bit1")
                && bit1Radio != null)
            {

                result["Bit1"] = bit1Radio.IsChecked();
            }
            return result;
        }
    }
}
