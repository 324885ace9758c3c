/*
 * Turns HTML into readable plain text and shows it in a read-only, scrolling text box. The Text
 * setter is the one path through ToPlainText, and LoadUrl goes through it too, while LoadFile
 * bypasses it for files that are not HTML. The source as given is kept in html, so Text returns
 * that and not the shown text; after a failed load it is null. Errors are passed to
 * ExceptionHandling and their message is shown in place of the page.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZenroLin.Exceptions;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// Shows a page read from a file, from a URL, or given as HTML in Text. No browser is used:
    /// the page is shown as its text, with tags taken out, line breaks kept at block elements and
    /// entities decoded. A file that is not HTML is shown as it is. A page that cannot be read
    /// shows the reason instead.
    /// </summary>
    public class HTMLControl : UserControl
    {
        /// <summary>
        /// Removes whole script, style and head elements together with their contents. The
        /// backreference \1 makes the closing tag match the opening one, and Singleline with the
        /// lazy .*? lets a block span lines while ending at its first closing tag.
        /// </summary>
        private static readonly Regex Skipped = new Regex(@"<(script|style|head)[^>]*>.*?</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Marks where a new line starts: at br and at the closing of paragraphs, divs, rows,
        /// headings, list items and the title.
        /// </summary>
        private static readonly Regex LineBreaks = new Regex(@"<\s*(br|/p|/div|/tr|/h[1-6]|/li|/title)[^>]*>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Each opening li starts a new line with a dash.
        /// </summary>
        private static readonly Regex ListItems = new Regex(@"<\s*li[^>]*>", RegexOptions.IgnoreCase);
        private static readonly Regex Tags = new Regex(@"<[^>]*>");
        /// <summary>
        /// Matches runs of blanks other than \n, so line breaks survive the collapse.
        /// </summary>
        private static readonly Regex Spaces = new Regex(@"[ \t\r\f\v]+");
        /// <summary>
        /// Three or more line breaks, with only whitespace between them, become a single blank
        /// line.
        /// </summary>
        private static readonly Regex EmptyLines = new Regex(@"\n\s*\n\s*\n+");

        private string html;

        public HTMLControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The HTML shown; setting it shows its text.
        /// </summary>
        public override string Text
        {
            get
            {
                return this.html;
            }

            set
            {
                this.html = value;
                this.txtPage.Text = ToPlainText(value);
            }
        }

        /// <summary>
        /// Shows the file's contents; .htm and .html files as HTML.
        /// </summary>
        public void LoadFile(string fileName)
        {
            try
            {
                string content = File.ReadAllText(fileName);
                string extension = (Path.GetExtension(fileName) ?? string.Empty).ToLowerInvariant();
                if (extension == ".htm" || extension == ".html")
                {
                    this.Text = content;
                }
                else
                {
                    this.html = content;
                    // Line endings are brought to \r\n, which the multiline TextBox needs to break
                    // lines. Replacing \r\n first keeps existing pairs from turning into \r\r\n.
                    this.txtPage.Text = content.Replace("\r\n", "\n").Replace("\n", "\r\n");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                // Cleared so Text does not return a page that is no longer shown.
                this.html = null;
                this.txtPage.Text = string.Format("The file '{0}' could not be shown: {1}", fileName, ex.Message);
            }
        }

        /// <summary>
        /// Fetches the page and shows it.
        /// </summary>
        public void LoadUrl(string url)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // DownloadString decodes the response with this encoding.
                    client.Encoding = Encoding.UTF8;
                    // Going through Text keeps the source and renders it in one step.
                    this.Text = client.DownloadString(url);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                this.html = null;
                this.txtPage.Text = string.Format("The page '{0}' could not be shown: {1}", url, ex.Message);
            }
        }

        private static string ToPlainText(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Order matters here. Script and style go before other tags are stripped, or their
            // code would be left as text. Source newlines then become spaces, so that only
            // LineBreaks adds \n. For example, "<p>a\nb</p><p>c</p>" becomes "<p>a b</p><p>c</p>",
            // then "<p>a b\n<p>c\n", then "a b\nc\n", and finally "a b\r\nc".
            string text = Skipped.Replace(value, string.Empty);
            text = text.Replace("\r", string.Empty).Replace("\n", " ");
            text = LineBreaks.Replace(text, "\n");
            text = ListItems.Replace(text, "\n- ");
            text = Tags.Replace(text, string.Empty);
            // Entities are decoded after tags are stripped, so an encoded &lt; shows as text
            // rather than being taken for a tag.
            text = WebUtilityDecode(text);
            text = Spaces.Replace(text, " ");
            text = EmptyLines.Replace(text, "\n\n");
            // Trim, then dropping a space after each break, removes the indent left where a space
            // followed a tag. The final \r\n is what the TextBox needs.
            return text.Trim().Replace("\n ", "\n").Replace("\n", "\r\n");
        }

        private static string WebUtilityDecode(string text)
        {
            // Non-breaking spaces become plain spaces so that Spaces can collapse them.
            return WebUtility.HtmlDecode(text).Replace('\u00a0', ' ');
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;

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
            this.txtPage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtPage
            // 
            this.txtPage.BackColor = System.Drawing.Color.White;
            this.txtPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtPage.Multiline = true;
            this.txtPage.Name = "txtPage";
            this.txtPage.ReadOnly = true;
            this.txtPage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtPage.TabIndex = 0;
            // 
            // HTMLControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.txtPage);
            this.Name = "HTMLControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox txtPage;

        #endregion
    }
}
