/*
 * Extension methods that let a form control read its bound values from a data table, and let a
 * work item show coloured status messages in its owner's instruction bar. The GetValues overloads
 * build a select statement through DataAccess from the control's ValuesBoundKeys, then run it with
 * the keys of the control's Values dictionary. Each status method sets back colour, fore colour,
 * icon and text, switches to the big bold font, then refreshes and pumps messages so the change
 * shows at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using ZenroLin.Shared;
using ExceptionHandling = ZenroLin.Exceptions.ExceptionHandling;

namespace ZenroLin.Mobile.WorkItems
{

    public static class DynamicFormWorkItemExtensionMehods
    {
        public static Dictionary<string, object> GetValues(this XmlRenderControl rc, string tableName,
            Guid persistanceGuid)
        {
            // Same as the overload with a key column name, but null is passed in its place.
            return rc.GetValues(rc.GetSelectStatement(tableName, null, persistanceGuid, rc.ValuesBoundKeys.ToArray()));
        }

        /// <summary>
        /// Builds a select list from the view provided using the ValuesBoundKeys as the select list
        /// returns the values in a dictionary where the key is the column.
        /// </summary>
        /// <param name="persistanceKeyName">The column of the PKID</param>
        public static Dictionary<string, object> GetValues(this XmlRenderControl rc, string tableName,
            string persistanceKeyName, Guid persistanceGuid)
        {
            return rc.GetValues(rc.GetSelectStatement(tableName, persistanceKeyName, persistanceGuid,
                rc.ValuesBoundKeys.ToArray()));
        }

        public static Dictionary<string, object> GetValues(this XmlRenderControl rc, string sql)
        {
            // The cast needs rc.Values to be a Dictionary<string, object>; any other type throws
            // InvalidCastException. The key list here comes from Values, not from the
            // ValuesBoundKeys used to build the select list in the overloads above.
            return DataAccess.GetValues(sql, ((Dictionary<string, object>) rc.Values).Keys.ToArray());
        }



        public static string GetSelectStatement(this XmlRenderControl rc, string tableName, string persistanceKeyName,
            Guid persistanceGuid, string[] columns)
        {
            // rc itself is not used; the extension form only lets callers build the statement from
            // a control.
            return DataAccess.GetSelectStatement(tableName, persistanceKeyName, persistanceGuid, columns);
        }


        /// <summary>
        /// Displays the "text" in the status bar on the background of "Oranage"
        /// </summary>
        public static void SetStatusWarning(this WorkItemBase wi, string text)
        {
            // Return early so nothing is written to a form that has already been disposed.
            if (wi.UIOwner.IsDisposed)
                return;

            wi.UIOwner.InstructionBackColor = "#f89406".HexToColor();
            wi.UIOwner.InstructionForeColor = Color.White;
            wi.UIOwner.InstructionIcon = StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoWarning-Orange-64.png", true);
            // Only null falls back to "Warning"; an empty string is shown as is, unlike in
            // SetStatus.
            wi.UIOwner.Instruction = text ?? "Warning";
            wi.UIOwner.InstructionSetBigFontAndBold();
            wi.UIOwner.Refresh();
            // DoEvents lets the repaint happen now, before the caller goes on with more work on
            // the UI thread.
            System.Windows.Forms.Application.DoEvents();

        }

        /// <summary>
        /// Displays the "text" in the status bar with a blue background.
        /// </summary>
        public static void SetStatusPending(this WorkItemBase wi, string text)
        {
            if (wi.UIOwner.IsDisposed)
                return;

            wi.UIOwner.InstructionBackColor = "#0099FF".HexToColor();
            wi.UIOwner.InstructionForeColor = Color.White;
            wi.UIOwner.InstructionIcon = StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoBroadcast-Blue-64.png", true);
            // Null text falls back to "Processing..."; an empty string is kept.
            wi.UIOwner.Instruction = text ?? "Processing...";
            wi.UIOwner.InstructionSetBigFontAndBold();
            wi.UIOwner.Refresh();
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Displays the "text" in the status bar on the background of "Green" if valid or "Red" if expired.
        /// </summary>
        public static void SetStatus(this WorkItemBase wi, bool valid, string text)
        {
            // Empty text becomes null, so the ?? defaults below ("VALID" or "Expired") cover both
            // null and "".
            if (string.IsNullOrEmpty(text))
                text = null;
            // Unlike the two methods above, there is no IsDisposed check. Any exception from the
            // owner is passed to ExceptionHandling.HandleException instead of reaching the caller.
            try
            {
                // valid picks green with a check icon; false picks red with a warning icon.
                if (valid)
                {
                    wi.UIOwner.InstructionBackColor = Color.Green;
                    wi.UIOwner.InstructionForeColor = Color.White;
                    wi.UIOwner.InstructionIcon =
                        StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoChecked-Green-64.png", true);
                    wi.UIOwner.Instruction = text ?? "VALID";
                    wi.UIOwner.InstructionSetBigFontAndBold();
                }
                else
                {
                    wi.UIOwner.InstructionBackColor = Color.Red;
                    wi.UIOwner.InstructionForeColor = Color.White;
                    wi.UIOwner.InstructionIcon =
                        StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoWarning-Red-64.png", true);
                    wi.UIOwner.Instruction = text ?? "Expired";
                    wi.UIOwner.InstructionSetBigFontAndBold();
                }
                wi.UIOwner.Refresh();
                System.Windows.Forms.Application.DoEvents();

            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }


    }
}
