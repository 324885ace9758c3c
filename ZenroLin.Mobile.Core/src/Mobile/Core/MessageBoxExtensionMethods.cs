using System;
using System.Windows.Forms;
using System.Xml;

namespace ZenroLin.Mobile.Core
{
    public static class MessageBoxExtensionMethods
    {
        /// <summary>
        /// Shows a message box described by XML, e.g.
        /// &lt;MessageBox Caption="Depot" Buttons="OK" Icon="Exclamation" DismissAfterSeconds="30"&gt;Collect the keys.&lt;/MessageBox&gt;:
        /// the text is the Text attribute or else the element's text; Buttons and Icon are
        /// MessageBoxButtons and MessageBoxIcon names (OK and None when absent); a positive
        /// DismissAfterSeconds closes the box by itself. Text that cannot be read that way is shown
        /// as it is.
        /// </summary>
        public static void CreateMessageBox(string xml)
        {
            string text, caption;
            MessageBoxButtons buttons;
            MessageBoxIcon icon;
            int dismissAfterSeconds;
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);
                XmlElement element = document.DocumentElement;

                text = element.HasAttribute("Text") ? element.GetAttribute("Text") : element.InnerText;
                caption = element.HasAttribute("Caption") ? element.GetAttribute("Caption") : "Message";
                buttons = element.HasAttribute("Buttons")
                    ? (MessageBoxButtons)Enum.Parse(typeof(MessageBoxButtons), element.GetAttribute("Buttons"), true) : MessageBoxButtons.OK;
                icon = element.HasAttribute("Icon")
                    ? (MessageBoxIcon)Enum.Parse(typeof(MessageBoxIcon), element.GetAttribute("Icon"), true) : MessageBoxIcon.None;
                dismissAfterSeconds = element.HasAttribute("DismissAfterSeconds") ? Convert.ToInt32(element.GetAttribute("DismissAfterSeconds")) : 0;
            }
            catch (Exception)
            {
                MessageBox.Show(xml);
                return;
            }

            MessageBox.Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1, null, dismissAfterSeconds);
        }
    }
}
