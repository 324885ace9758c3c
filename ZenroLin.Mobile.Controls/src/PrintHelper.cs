/*
 * Fills a text print template with values and sends the result to a printer chosen through a
 * dialog. Print first replaces {Name} tags from an object's properties, a custom dictionary or a
 * DataRow's columns. It then expands each {ProductLines|...} row once per product using [Name]
 * tags and appends a totals row summed by CalculatePrintProductLineTotals. Next it turns {HEX|..}
 * tags into characters and keeps or drops <if[...]>...<endif> blocks. InPlace does every
 * substitution and tries to keep text in fixed columns, padding short values and taking spaces
 * from after long ones; the finished text is logged to a file before it is written to the printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Printing;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Drawing;
using ZenroLin.Mobile.Core;
using System.Reflection;
using ZenroLin.Mobile.Devices.Printers;
using System.Text.RegularExpressions;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Configuration;
using System.IO;

namespace ZenroLin.Mobile.Controls
{
    public static class PrintHelper
    {
        /// <summary>
        /// One product row for the {ProductLines|...} block: each public property fills the
        /// matching [Name] tag in the row template, and every numeric property is also summed into
        /// the totals row by CalculatePrintProductLineTotals.
        /// </summary>
        public class PrintProductLine
        {

            public decimal LineNumber { get; set; }

            public double? QuantityOrdered { get; set; }

            public double? QuantityAddressed { get; set; }

            public decimal? ProductUnitPrice { get; set; }

            public double? ProductWeight { get; set; }

            /// <summary>
            /// Convert.ToDecimal turns a null QuantityAddressed into 0, so LinePrice is 0 rather
            /// than null when a unit price is set; a null ProductUnitPrice still gives null.
            /// Example: 12.50 × 2.0 gives 25.00.
            /// </summary>
            public decimal? LinePrice { get { return ProductUnitPrice * Convert.ToDecimal(QuantityAddressed); } }

            /// <summary>
            /// Lifted multiplication, so the result is null if either ProductWeight or
            /// QuantityAddressed is null.
            /// </summary>
            public double? LineWeight { get { return ProductWeight * QuantityAddressed; } }

            public string QuantityStatusCode { get; set; }

            public string ProductBarcode { get; set; }

            public string ProductDescription { get; set; }

            public string ProductCode { get; set; }
 
            /// <summary>
            /// Extra values for the row: each key fills a [Key] tag, and numeric values are
            /// totalled per key alongside the properties.
            /// </summary>
            public Dictionary<string, object> CustomData { get; set; }
        }

        /// <summary>
        /// Header values for Print: each public property fills a {Name} tag. Bitmap properties are
        /// skipped by the text replacement, and bool properties print as "yes" or nothing but read
        /// as True or False inside &lt;if[...]&gt; conditions.
        /// </summary>
        public class DocumentPrintVariables
        {
            public string DocumentID { get; set; }

            public string DocumentType { get; set; }

            public int DocumentIndex { get; set; }

            public bool FirstDocument { get; set; }

            public bool LastDocument { get; set; }

            public bool HasNextCollection { get; set; }

            public bool IsSameDocumentAsPrevious { get; set; }

            public bool IsNextDocumentSameAsMe { get; set; }

            public string PrincipalID { get; set; }

            public string PrincipalName { get; set; }

            public Bitmap PrincipalLogo { get; set; }

            public string PrincipalAddress { get; set; }

            public string PrincipalRegistrationNumber { get; set; }

            public string PrincipalVatNumber { get; set; }

            public string PrincipalWebsite { get; set; }

            public string InvoiceNumber { get; set; }

            public string OrderNumber { get; set; }

            public string CustomerAccountNumber { get; set; }

            public string CustomerName { get; set; }

            public string CustomerAddress { get; set; }

            public string CustomerWebsite { get; set; }

            public string CustomerSignatureBy { get; set; }

            public string CustomerTel { get; set; }

            public Bitmap CustomerSignature { get; set; }

            /// <summary>
            /// Keys fill {Key} tags and can be tested by &lt;if[...]&gt;; a key with the same name
            /// as a property has no effect, because properties are replaced first.
            /// </summary>
            public Dictionary<string, object> CustomData { get; set; }
        }

        /// <summary>
        /// Same as the four-argument overload with the printer error message shown.
        /// </summary>
        public static bool Print(object vars, PrintProductLine[] products, string templateFile)
        {
            return Print(vars, products, templateFile, true);
        }

        /// <summary>
        /// Returns false only when choosing, opening or writing to the printer fails; template
        /// problems such as an empty or missing file, or a bad {HEX|..} value, throw instead.
        /// </summary>
        public static bool Print(object vars, PrintProductLine[] products, string templateFile, bool showError)
        {
            string printDataTemplate = StyleManager.ReadTextFile(templateFile);
            if (string.Empty == printDataTemplate)
            {
                throw new ArgumentException("Print Template file specified cannot be found or is empty. [" + templateFile + "]");
            }

            Dictionary<string, object> custom = null;

            // A DataTable contributes only its first row. vars is then swapped for a bare object
            // so the <if[...]> step below resolves names through the column dictionary alone.
            if (vars is System.Data.DataRow || vars is System.Data.DataTable)
            {
                // convert the DataCollection to dictionary so that it get tag replaced
                Dictionary<string, object> columnValues = DataRowOrTableToDictionary(vars);
                printDataTemplate = ReplaceTemplateFromObject(new object(), columnValues, printDataTemplate, false, true);
                custom = columnValues;
                vars = new object();
            }
            else if (vars is PrintHelper.DocumentPrintVariables)
            {
                custom = (vars as PrintHelper.DocumentPrintVariables).CustomData;
                printDataTemplate = ReplaceTemplateFromObject(vars, (vars as PrintHelper.DocumentPrintVariables).CustomData, printDataTemplate, false, true);
            }
            else
            {
                printDataTemplate = ReplaceTemplateFromObject(vars, null, printDataTemplate, false, true);
            }

            System.IO.StringReader reader = new System.IO.StringReader(printDataTemplate);
            // Width of the first template line after header replacement; it sets the length of the
            // '=' rule printed above the totals, e.g. a 32-character first line gives 32 '='
            // characters.
            int maxLen = reader.ReadLine().Length;

            // The row template is everything after the pipe up to the first '}', so it cannot
            // itself contain '}'.
            Regex prodLineRegex = new Regex(@"\{ProductLines\|(.[^\}]*)\}");

            foreach (Match m in prodLineRegex.Matches(printDataTemplate))
            {
                if (m.Success)
                {
                    Dictionary<string, object> totals = new Dictionary<string, object>();

                    string matchRootLine = m.Groups[1].Value;
                    string prodLine = "";
                    string prodLineReplaced = "";

                    if (products != null)
                    {
                        foreach (PrintProductLine p in products)
                        {
                            // Rows whose QuantityAddressed is exactly 0 are left out of both the
                            // listing and the totals; rows with a null quantity are kept.
                            if (p.QuantityAddressed != 0 || p.QuantityAddressed == null)
                            {
                                // line=true makes this fill [Name] tags from the product and its
                                // CustomData; the filled rows are joined with CRLF.
                                prodLine = PrintHelper.ReplaceTemplateFromObject(p, p.CustomData, matchRootLine, true, true);
                                if (prodLineReplaced != "")
                                {
                                    prodLineReplaced += "\r\n";
                                }
                                prodLineReplaced += prodLine;

                                PrintHelper.CalculatePrintProductLineTotals(p, p.CustomData, totals);
                            }
                        }
                    }

                    // The totals row reuses the row template with vars null, so only summed keys
                    // plus the date and user tags are filled; text fields such as ProductCode stay
                    // as tags until they are blanked below.
                    prodLine = PrintHelper.ReplaceTemplateFromObject(null, totals, matchRootLine, true, true);

                    // Takes the row template up to its first ']', i.e. its first tag: from
                    // "[ProductCode] [Qty]" this yields "[ProductCode]".
                    string closeTag = matchRootLine.Trim().Substring(0, matchRootLine.IndexOf(']') + 1);

                    // Writes "Totals" into the first column of the totals row. If that first tag
                    // was numeric it already holds its sum, so there is nothing left to relabel.
                    prodLine = PrintHelper.InPlace(prodLine, closeTag, "Totals", "]");

                    // replace the tags in the line template with nothing
                    prodLine = PrintHelper.StripUnreplacedLineTags(prodLine);

                    // The '=' rule is added only when at least one product row was printed.
                    if (prodLineReplaced != "")
                    {
                        prodLineReplaced = prodLineReplaced + "\r\n" + new String('=', maxLen) + "\r\n";
                    }

                    prodLineReplaced += prodLine;

                    // Regex.Replace puts the block in place of every {ProductLines|...} tag, so
                    // after the first match no such tag remains and later matches change nothing.
                    printDataTemplate = prodLineRegex.Replace(printDataTemplate, prodLineReplaced);
                }
            }

            // {HEX|41} becomes the single character with code 0x41 (65). Text that is not hex
            // throws FormatException, and a value above 7FFF throws OverflowException; both escape
            // Print. Each {HEX|..} tag is replaced with its own character.
            Regex hexRegex = new Regex(@"\{HEX\|(.[^\}]*)\}");
            foreach (Match m in hexRegex.Matches(printDataTemplate))
            {
                if (m.Success)
                {
                    string hex = m.Groups[1].Value;
                    printDataTemplate = printDataTemplate.Replace(m.Value, ((char)short.Parse(hex, System.Globalization.NumberStyles.AllowHexSpecifier)).ToString());
                }
            }

            // Conditional blocks are written <if[Name]>text<endif> or <if[!Name]>text<endif>,
            // where Name is a header property or custom key.
            Regex ifRegex = new Regex(@"\<if\[(.*?)\]\>");

            Match mif = null;
            string matchLine;
            bool printLine;

            // mif is null only on the first pass; each pass rewrites the template and searches
            // again from the start until no <if[...]> tag is left.
            while (mif == null || mif.Success)
            {
                matchLine = "";
                mif = ifRegex.Match(printDataTemplate);
                if (mif.Success)
                {
                    // The first <endif> after the tag closes the block, so blocks cannot nest, and
                    // every <if[...]> needs a later <endif>.
                    printLine = false;
                    try
                    {
                        bool invert = false;
                        string expression = mif.Groups[1].Value;
                        if (expression.StartsWith("!"))
                        {
                            expression = expression.Remove(0, 1);
                            invert = true;
                        }
                        // friendlyBool is false here so a bool reads back as "True" or "False",
                        // which Convert.ToBoolean accepts; "yes" or an empty string would not
                        // parse.
                        string expressionResult = ReplaceTemplateFromObject(vars, custom, "{" + expression + "}", false, false);
                        printLine = Convert.ToBoolean(expressionResult.Trim());
                        if (invert)
                        {
                            printLine = !printLine;
                        }
                    }
                    catch
                    {
                        // not important, evaluate default "false"
                    }
                    // A name that matches nothing stays as "{Name}", fails to parse and leaves
                    // printLine false; because the failure comes before the inversion, "!Name" is
                    // false too and the block is removed.
                    if (printLine)
                    {
                        // get the text before the if tag start index
                        string retainHead = printDataTemplate.Substring(0, mif.Index);
                        // get the text between the if tag close and endif tag
                        string body = printDataTemplate.Substring(mif.Index + mif.Length, printDataTemplate.IndexOf("<endif>", mif.Index) - (mif.Index + mif.Length));
                        // try to get the text after the endif tag
                        string retainTail = "";
                        // 7 is the length of "<endif>"; when that tag ends the template there is
                        // no tail to keep.
                        if (printDataTemplate.IndexOf("<endif>", mif.Index) + 7 < printDataTemplate.Length)
                        {
                            retainTail = printDataTemplate.Substring(printDataTemplate.IndexOf("<endif>", mif.Index) + 7);
                        }

                        // Trimming the body drops the line breaks right after the <if[...]> tag
                        // and right before <endif>, so the tags take up no lines of their own.
                        matchLine = retainHead + body.Trim() + retainTail;
                    }
                    else
                    {
                        // get the text before the if tag start index
                        string retainHead = printDataTemplate.Substring(0, mif.Index);
                        // get the text after the endif tag
                        string retainTail = printDataTemplate.Substring(printDataTemplate.IndexOf("<endif>", mif.Index) + 7);

                        // A false or failed condition drops both tags and everything between them.
                        matchLine = retainHead + retainTail;
                    }

                    printDataTemplate = matchLine;
                }
            }

            // Each print with non-empty output writes a new printData_<UTC timestamp>.txt file
            // under the startup path holding the exact text sent to the printer.
            if (!string.IsNullOrEmpty(printDataTemplate))
                // log to file for debugging
                Logging.LogToFile(Path.Combine(AppConfig.ApplicationStartupPath, string.Format("printData_{0}.txt", Core.DateTimeUtil.DateTimeUtcNow.ToString("yyyy_MM_dd_HH_mm_ss"))), printDataTemplate);

            IPrinter p1 = null;

            try
            {
                // Any exception from choosing, opening or writing goes to the exception handler
                // and becomes a false return; the message box appears only when showError is true.
                p1 = Devices.Printers.PrinterFactory.ShowPrinterDialog();
                p1.Open();
                p1.Write(printDataTemplate);
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandling.HandleException(ex, true);
                if (showError)
                    Core.MessageBox.Show("Problem communicating with the printer, check printer power and connection.", "Printer Exception");
                return false;
            }
            finally
            {
                // Errors from Close are swallowed so they cannot replace the result already
                // chosen.
                try
                {
                    if (p1 != null)
                        p1.Close();
                }
                catch { }
            }

            return true;
        }

        /// <summary>
        /// Maps column name to cell value for a DataRow, or for the first row of a DataTable; an
        /// empty table or any other object gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, object> DataRowOrTableToDictionary(object vars)
        {
            Dictionary<string, object> retVal = new Dictionary<string, object>();
            System.Data.DataRow dr = null;

            if (vars is System.Data.DataTable)
            {
                dr = (vars as System.Data.DataTable).Rows.Count > 0 ? (vars as System.Data.DataTable).Rows[0] : null;
            }
            else if (vars is System.Data.DataRow)
            {
                dr = (vars as System.Data.DataRow);
            }

            if (dr != null)
            {
                retVal = dr
                    .ItemArray
                    .Select((item, index) => new { index, item })
                    .ToDictionary(k => dr.Table.Columns[k.index].ColumnName, v => v.item);
            }
            return retVal;
        }

        /// <summary>
        /// Blanks each [Word] tag that no value replaced with the same number of spaces so later
        /// columns keep their positions, e.g. "[Unit]" becomes six spaces. Tags holding characters
        /// other than letters, digits or underscores are not matched and stay in the output.
        /// </summary>
        private static string StripUnreplacedLineTags(string line)
        {
            string ret = line;
            Regex lineTagRegex = new Regex(@"\[\w+\]"); // \w refers to any word character, this is not ^, just \w

            Match m = null;

            while (m == null || m.Success)
            {
                string matchLine = "";
                m = lineTagRegex.Match(ret);
                if (m.Success)
                {
                    string retainHead = ret.Substring(0, m.Index);
                    string retainTail = ret.Length > m.Index + m.Length + 1 ? ret.Substring(m.Index + m.Length) : "";

                    matchLine = retainHead + new string(' ', m.Length) + retainTail;

                    ret = matchLine;
                }
            }

            return ret;
        }

        /// <summary>
        /// Fills tags by name: line selects [Name] over {Name}. Properties of vars are applied
        /// first, then custom entries, then the date, time and current-user tags, each written
        /// through InPlace so column positions are kept where possible.
        /// </summary>
        private static string ReplaceTemplateFromObject(object vars, Dictionary<string, object> custom, string template, bool line, bool friendlyBool)
        {
            string openTag = line ? "[" : "{";
            string closeTag = line ? "]" : "}";

            string ret = template;

            if (vars != null)
            {
                foreach (PropertyInfo pi in vars.GetType().GetProperties())
                {
                    // Dictionary-typed and image properties are skipped, so their tags stay in
                    // place.
                    if (typeof(Dictionary<string, object>) != pi.PropertyType && !typeof(Image).IsAssignableFrom(pi.PropertyType))
                    {
                        object val = pi.GetValue(vars, null);

                        string replacement = Convert.ToString(val);

                        // With friendlyBool, true prints as "yes" and false as nothing, so a
                        // FirstDocument tag shows "yes" on the first document and only spaces
                        // otherwise.
                        if (replacement != null && typeof(bool).IsAssignableFrom(pi.PropertyType))
                        {
                            if (friendlyBool)
                            {
                                replacement = replacement.Replace("true", "yes").Replace("false", "").Replace("True", "yes").Replace("False", "");
                            }
                        }

                        // Convert.ToString uses the current culture. Decimals are cut to two
                        // places with Math.Round's default banker's rounding, e.g. 12.345 prints
                        // as 12.34.
                        if (replacement != null && val != null && typeof(decimal).IsAssignableFrom(val.GetType()))
                        {
                            // if there is decimals.... use them
                            replacement = Convert.ToString(Math.Round((decimal)val, 2));
                        }

                        // Doubles are rounded to one place, e.g. 2.25 prints as 2.2.
                        if (replacement != null && val != null && typeof(double).IsAssignableFrom(val.GetType()))
                        {
                            replacement = Convert.ToString(Math.Round((double)val, 1));
                        }

                        ret = PrintHelper.InPlace(ret, openTag + pi.Name + closeTag, replacement, closeTag);
                    }
                }
            }

            if (custom != null)
            {
                string replacement;
                foreach (KeyValuePair<string, object> kvp in custom)
                {
                    // Null values are kept and print as an empty string; image values are skipped.
                    if (kvp.Value == null || !typeof(Image).IsAssignableFrom(kvp.Value.GetType()))
                    {
                        replacement = Convert.ToString(kvp.Value);

                        if (replacement != null && kvp.Value != null && typeof(bool).IsAssignableFrom(kvp.Value.GetType()))
                        {
                            if (friendlyBool)
                            {
                                replacement = replacement.Replace("true", "yes").Replace("false", "").Replace("True", "yes").Replace("False", "");
                            }
                        }

                        if (replacement != null && kvp.Value != null && typeof(decimal).IsAssignableFrom(kvp.Value.GetType()))
                        {
                            // if there is decimals.... use them
                            replacement = Convert.ToString(Math.Round((decimal)kvp.Value, 2));
                        }

                        if (replacement != null && kvp.Value != null && typeof(double).IsAssignableFrom(kvp.Value.GetType()))
                        {
                            replacement = Convert.ToString(Math.Round((double)kvp.Value, 1));
                        }

                        ret = PrintHelper.InPlace(ret, openTag + kvp.Key + closeTag, replacement, closeTag);
                    }
                }
            }

            // Built-in tags come last and use the local clock, so a property or custom key with
            // the same name takes precedence.
            ret = PrintHelper.InPlace(ret, GetTagName(line, "DateNow"), DateTime.Now.ToString("yyyy-MM-dd"), closeTag);
            ret = PrintHelper.InPlace(ret, GetTagName(line, "TimeNow"), DateTime.Now.ToString("HH:mm"), closeTag);
            ret = PrintHelper.InPlace(ret, GetTagName(line, "DateTimeNow"), DateTime.Now.ToString("yyyy-MM-dd HH:mm"), closeTag);

            ret = PrintHelper.InPlace(ret, GetTagName(line, "UserDisplayName"), GlobalData.CurrentUser.DisplayName, closeTag);
            ret = PrintHelper.InPlace(ret, GetTagName(line, "UserVehicleRegNo"), GlobalData.CurrentUser.VehicleRegNo, closeTag);
            ret = PrintHelper.InPlace(ret, GetTagName(line, "UserName"), GlobalData.CurrentUser.UserName, closeTag);

            return ret;
        }

        /// <summary>
        /// Replaces each occurrence of replace with the trimmed value while trying to keep later
        /// text on the line at its column. A value shorter than the tag is padded. A longer one
        /// takes spaces from after the tag and is cut when there are too few. Extra lines of a
        /// multi-line value are indented to the tag's column. Loops until replace no longer occurs.
        /// </summary>
        private static string InPlace(this string val, string replace, string with, string closeTag)
        {
            string ret = val;

            while (ret.IndexOf(replace) >= 0)
            {
                with = with.Trim();

                string head = ret.IndexOf(replace) > 0 ? ret.Substring(0, ret.IndexOf(replace)) : "";

                // nextCut is the index just past the tag's closing character, where the tail
                // begins.
                int nextCut = ret.IndexOf(closeTag, ret.IndexOf(replace)) + 1;

                string tail = ret.Substring(nextCut);

                // endLine ends up as the number of characters from the end of the tag to the end
                // of its line, before any CR, or the rest of the text when no newline follows.
                int endLine = ret.IndexOf('\n', nextCut);

                // we are at end of if there are more lines

                if (endLine > 0)
                {
                    // possible end of buffered printer commands
                    if (ret[endLine - 1] == '\r')
                        endLine = endLine - 1;

                    // subtract the current cut
                    endLine = endLine - nextCut;
                }

                if (endLine == -1)
                {
                    endLine = tail.Length;
                }

                int whiteSpacesAfter = 0;

                Regex nwsMatcher = new Regex(@"\S");
                Match nws = nwsMatcher.Match(tail);
                if (nws.Success)
                {
                    // Counts the whitespace after the tag before the next visible character, less
                    // two; the subtraction applies whether or not a line break is among them, and
                    // a negative result is clamped to 0 below.
                    whiteSpacesAfter = nws.Index - 2; // dont include the CR\LF
                }

                if (whiteSpacesAfter < 0)
                    whiteSpacesAfter = 0;

                string withTail = with;
                // Only when the value fits in the rest of the line. On "[Code]      Qty" with
                // "ABCDEFGH", whiteSpacesAfter is 4, two spaces are removed and Qty stays at
                // column 12. On "[Code]   Qty 1 of 10" with "ABCDEFGHIJ", whiteSpacesAfter is 1,
                // one space is removed and the value is cut to 7 characters, keeping Qty at column
                // 9.
                if (with.Length < endLine && withTail.Length > replace.Length)
                {
                    tail = tail.Remove(0, Math.Min(whiteSpacesAfter, withTail.Length - replace.Length));
                    if (replace.Length + whiteSpacesAfter < withTail.Length)
                    {
                        withTail = withTail.Substring(0, replace.Length + whiteSpacesAfter);
                    }
                }

                int extraSpace = 0;
                // A value shorter than the tag is padded to the tag's width: "3" for "[Qty]"
                // becomes "3" followed by four spaces.
                if (with.Length < replace.Length)
                {
                    extraSpace = replace.Length - with.Length;
                }

                // Each extra line of a multi-line value is indented by the tag's column, e.g. a
                // tag at column 10 with "A\nB" puts B directly under A.
                if (withTail.Contains('\n'))
                {
                    // watch this, this is for multiline replacement
                    int margin = head.LastIndexOf('\n');
                    if (margin == -1)
                    {
                        margin = head.Length;
                    }
                    else
                    {
                        margin = head.Length - (margin + 1);
                    }
                    if (margin > 0)
                    {
                        withTail = withTail.Replace("\n", "\n" + new String(' ', margin));
                    }
                }

                ret = head + withTail + (extraSpace > 0 ? new String(' ', extraSpace) : "") + tail;
            }

            return ret;
        }

        /// <summary>
        /// Builds "[name]" for line templates and "{name}" otherwise.
        /// </summary>
        private static string GetTagName(bool line, string name)
        {
            return (line ? "[" : "{") + name + (line ? "]" : "}");
        }

        /// <summary>
        /// Adds one row's numeric properties and numeric custom values into totals by name,
        /// skipping nulls. The first value for a name is stored as is; later ones are added as
        /// decimals and converted back, so QuantityAddressed values 2.0 and 3.5 leave a double 5.5.
        /// </summary>
        private static void CalculatePrintProductLineTotals(object productLine, Dictionary<string, object> custom, Dictionary<string, object> totals)
        {
            if (productLine != null)
            {
                // get all the properties
                foreach (PropertyInfo pi in productLine.GetType().GetProperties())
                {
                    // it is not a dictionary, and it is a decimal or a long
                    if (typeof(Dictionary<string, object>) != pi.PropertyType && Calculatable(pi.PropertyType) && pi.GetValue(productLine, null) != null)
                    {
                        if (!totals.ContainsKey(pi.Name))
                        {
                            totals[pi.Name] = pi.GetValue(productLine, null);
                        }
                        else
                        {
                            totals[pi.Name] = Convert.ToDecimal(pi.GetValue(productLine, null)) + Convert.ToDecimal(totals[pi.Name]);

                            // see if the start type is nullable
                            if (pi.PropertyType.IsGenericType && pi.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                            {
                                // remember nullables are structs with Value and is set to null
                                object decVal = Convert.ChangeType(totals[pi.Name], pi.PropertyType.GetGenericArguments()[0], System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
                                // Invoking the Nullable<T> constructor and boxing the result
                                // stores the plain underlying value, e.g. a boxed double rather
                                // than a double?.
                                totals[pi.Name] = pi.PropertyType.GetConstructors()[0].Invoke(new object[] { decVal });
                            }
                            else
                            {
                                // just a normal type change
                                totals[pi.Name] = Convert.ChangeType(totals[pi.Name], pi.PropertyType, System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
                            }
                        }
                    }
                }
            }

            if (custom != null)
            {
                foreach (KeyValuePair<string, object> kvp in custom)
                {
                    if (kvp.Value != null && Calculatable(kvp.Value.GetType()))
                    {
                        if (!totals.ContainsKey(kvp.Key))
                        {
                            totals[kvp.Key] = kvp.Value;
                        }
                        else
                        {
                            // Custom sums are converted back to the incoming value's runtime type,
                            // so if that type differs between rows the latest row's type wins.
                            totals[kvp.Key] = Convert.ChangeType(Convert.ToDecimal(totals[kvp.Key]) + Convert.ToDecimal(kvp.Value), kvp.Value.GetType(), System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only these eight numeric types are summed; long, short, byte and all other types are
        /// ignored.
        /// </summary>
        private static bool Calculatable(Type type)
        {
            return type == typeof(decimal?) || type == typeof(int?) || type == typeof(double?) || type == typeof(float?) ||
                type == typeof(decimal) || type == typeof(int) || type == typeof(double) || type == typeof(float);
        }

        /// <summary>
        /// Produces a strictly black-and-white copy, not grey levels: each pixel's brightness,
        /// weighted 299/587/114 per thousand for red, green and blue, at or below 125 becomes black
        /// and above it white. Pure red gives 76 and turns black; pure green gives 149 and turns
        /// white. The caller owns the returned Bitmap.
        /// </summary>
        public static Bitmap ConvertToGrayscale(Bitmap source)
        {
            //create a blank bitmap the same size as original
            Bitmap newBitmap = new Bitmap(source.Width, source.Height);

            for (int y = 0; y < newBitmap.Height; y++)
            {
                for (int x = 0; x < newBitmap.Width; x++)
                {
                    Color pixel = source.GetPixel(x, y);
                    int average = (pixel.R * 299 + pixel.G * 587 + pixel.B * 114) / 1000;
                    if (average <= 125)
                        newBitmap.SetPixel(x, y, Color.Black);
                    else
                        newBitmap.SetPixel(x, y, Color.White);
                }
            }
            return newBitmap;
        }

        /// <summary>
        /// Prints a fixed test page on a printer chosen through the dialog; any failure shows the
        /// printer message and returns false without going through the exception handler.
        /// </summary>
        public static bool PrintTest()
        {
            IPrinter p1 = null;

            try
            {
                string tmpPrintData = "-----------------------------------\r\n" +
                "          TEST PRINTING\r\n" +
                "-----------------------------------\r\n" +
                "This is a test print page.\r\n" +
                "-----------------------------------\r\n\r\n\r\n\r\n\r\n" +
                "                          \r\n";

                p1 = Devices.Printers.PrinterFactory.ShowPrinterDialog();
                p1.Open();
                p1.Write(tmpPrintData);
            }
            catch (Exception)
            {
                Core.MessageBox.Show("Problem communicating with the printer, check printer power and connection.", "Printer Exception");
                return false;
            }
            finally
            {
                try
                {
                    if (p1 != null)
                        p1.Close();
                }
                catch { }
            }

            return true;
        }
    }
}
