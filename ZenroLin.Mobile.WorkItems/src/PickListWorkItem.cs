/*
 * Shows the products ordered for the current customer visit as a pick list that can be printed.
 * DoWork loads the rows into a PickListControl, wraps it in a work item form, hooks the form's
 * Print event and shows the dialog; any result other than OK marks the work item cancelled. Save
 * and Delete do nothing, so this work item stores no data.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices.Printers;
using ZenroLin.Mobile.Controls;
using ZenroLin.Exceptions;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.PickList)]
    public class PickListWorkItem : WorkItemBase
    {
        protected PickListControl ctrl;

        /// <summary>
        /// A work item with a parent reads its visit rows under the parent's guid; otherwise it
        /// uses its own guid.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                if (ParentWorkItemGuid != Guid.Empty)
                {
                    return ParentWorkItemGuid;
                }
                return WorkItemGuid;
            }
        }

        public void LoadTest()
        {
            ctrl = new PickListControl();
        }

        /// <summary>
        /// Joins the products to their documents, and the documents to the visit by ReferenceID,
        /// for this work item's visit guid. Each row becomes a Product with the description as its
        /// Name and the ordered quantity converted to Int32.
        /// </summary>
        protected void Load()
        {
            ctrl = new PickListControl();

            String SelectSql = @"SELECT prod.[ProductDescription],prod.[QuantityOrdered] FROM CustomerVisitDocumentProducts prod
	INNER JOIN CustomerVisitDocuments doc
		ON doc.DocumentID = prod.DocumentID
	INNER JOIN CustomerVisits
		ON CustomerVisits.ReferenceID = doc.ReferenceID
		AND CustomerVisits.WorkItemGuid = '{0}'";

            List<PickListControl.Product> products = new List<PickListControl.Product>();

            DataAccess.ExecuteObjectArrayList(string.Format(SelectSql, this.PersistanceWorkItemGuid)).ForEach(p =>
            {
                products.Add(new PickListControl.Product()
                {
                    Name = Convert.ToString(p[0]),
                    Quantity = CoreConvert.ChangeType<Int32>(p[1])
                });
            });
            ctrl.Products = products;
        }

        WorkItemForm<PickListControl> wi;

        protected override void DoWork()
        {
            Load();

            wi = WorkItemForm.GetWIForm<PickListControl>(this, ctrl);
            wi.ShowPrint();
            wi.Print += new EventHandler(this.WorkItemForm_Print);
            if (wi.ShowDialog() != DialogResult.OK)
            {
                Cancel = true;
            }
        }

        private void WorkItemForm_Print(object sender, EventArgs e)
        {
            Print();
        }

        /// <summary>
        /// The user picks a printer first. Any failure, from the dialog through to writing, is
        /// reported rather than thrown. The work item name is printed, then the product lines, then
        /// WriteLines(10).
        /// </summary>
        private void Print()
        {
            try
            {
                IPrinter printer = PrinterFactory.ShowPrinterDialog();
                printer.Open();
                try
                {
                    printer.WriteLine(this.Name);
                    ctrl.lstProducts.LinePrint(printer);
                    printer.WriteLines(10);
                }
                finally
                {
                    // Closes the printer even when writing throws, so the open printer is always
                    // released.
                    printer.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        public override void Save()
        {
        }

        public override void Delete()
        {
        }
    }
}
