/*
 * Drives a cell test dynamic form that reads its layout from an XML form and stores to the
 * Diagnoses table. BeforeDialog collects the rendered text boxes named Cell* and Variance and
 * hooks each cell's TextChanged, so every edit reruns HighLightHiLow. That method fills Cell17
 * with the sum of Cell1 and Cell7, colours the lowest and highest of the other cells, and writes
 * their spread into Variance. Each box it rewrites is reported to xmlRenderControl through
 * AddChanged. Exceptions in these steps go to the shared handler instead of propagating.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;
using ZenroLin.Exceptions;
namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.CellTest)]
    public class CellTestWorkItem : RootPersistableDynamicFormWorkItem
    {
        public const string XmlFormFile     =  "ZenroLin.Mobile.AA.DynamicForms.BatteryTests.CellTest.xml";
        public const string CellTestTableName    =  "Diagnoses";
        #region Event Handlers

        #region Members

        /// <summary>
        /// Keyed by control name and filled in BeforeDialog; HighLightHiLow indexes Cell1, Cell7
        /// and Cell17 directly, so a form without them raises KeyNotFoundException, which its catch
        /// passes to the handler.
        /// </summary>
        protected Dictionary<string, TextBox> Cells = new Dictionary<string, TextBox>();
        protected TextBox Variance = null;

        public Color MaxColor { get; set; }
        public Color MinColor { get; set; }
        #endregion

        public CellTestWorkItem()
        {
            XmlForm = XmlFormFile;
            TableName = CellTestTableName;
            MinColor = Color.LightGreen;
            MaxColor = Color.Pink;
        }
        #endregion

        #region Overrides

        public override void BeforeDialog()
        {
            base.BeforeDialog();
            try
            {
                // Only direct children of xmlRenderControl are scanned, so boxes nested inside
                // container controls are not collected.
                foreach (Control ctl in xmlRenderControl.Controls)
                {
                    if (ctl is TextBox)
                    {
                        if (ctl.Name.StartsWith("Cell"))
                        {
                            Cells[ctl.Name] = (TextBox)ctl;
                            Cells[ctl.Name].TextChanged += CellTestWorkItem_TextChanged;
                        }
                        else if ("Variance".Equals(ctl.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            Variance = (TextBox)ctl;
                        }
                    }
                }
                // Runs once up front so values already on the form are highlighted before any
                // edit.
                HighLightHiLow();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        public override bool IsValid()
        {
            return base.IsValid();
        }
        protected override void DoWork()
        {
            base.DoWork();
        }

        protected void HighLightHiLow()
        {
            try
            {
                var nums = Cells.Values.Where(p => !string.IsNullOrEmpty(p.Text) && p.Name != "Variance")
                                       .Select(p => new { p.Name, Value = Convert.ToDouble(p.Text) });
                // Checking for end terminal.
                //
                var interCells = nums.Where(p => p.Name != "Cell1" && p.Name != "Cell7" && p.Name != "Cell17");

                // Copy End terminal to interCell
                //
                var min = (double?)0;
                var max = (double?)0;
                if (!string.IsNullOrEmpty(Cells["Cell1"].Text) && !string.IsNullOrEmpty(Cells["Cell7"].Text))
                {
                    // Example: Cell1 "6.5" and Cell7 "6.25" give Cell17 "12.75".
                    Cells["Cell17"].Text = (nums.Where(p => p.Name == "Cell1")
                                               .Select(p => p.Value)
                                               .FirstOrDefault() +
                                            nums.Where(p => p.Name == "Cell7")
                                               .Select(p => p.Value)
                                               .FirstOrDefault()).ToString();
                    xmlRenderControl.AddChanged(Cells["Cell17"]);
                }

                // Counts all filled cells, including the end terminals; if only those are filled,
                // the intermediate sequence is empty, Min throws, and the handler receives the
                // exception.
                if (nums.Count() > 1)
                {
                    // Clears earlier highlights before new ones are applied.
                    Cells.Values.ForEach(p => p.BackColor = Color.White);

                    // Min/Max
                    //
                    var values = interCells.Select(p => p.Value);
                    min = values.Min();
                    max = values.Max();

                    // Every tied cell is coloured. When all values are equal, the max pass runs
                    // second and leaves them MaxColor. Example: 2.10, 2.15, 2.05 gives 2.05
                    // MinColor, 2.15 MaxColor, Variance "0.10".
                    interCells.Where(p => p.Value == min)
                              .ForEach(p => Cells[p.Name].BackColor = MinColor);
                    interCells.Where(p => p.Value == max)
                              .ForEach(p => Cells[p.Name].BackColor = MaxColor);

                    Variance.Text = (max - min).Value.ToString("0.00");
                    xmlRenderControl.AddChanged(Variance);
                }
            }
            catch (Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex);
            }
        }
        private void CellTestWorkItem_TextChanged(object sender, EventArgs e)
        {
            HighLightHiLow();
        }
        public override void Delete()
        {
        }
        #endregion
    }
}
