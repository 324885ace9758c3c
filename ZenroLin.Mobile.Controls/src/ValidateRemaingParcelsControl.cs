/*
 * Lists parcels in a detail view with three columns and state icons from imgStates; callers fill
 * and read the rows through Products.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using System.Drawing;

namespace ZenroLin.Mobile.Controls
{
    public partial class ValidateRemaingParcelsControl : UserControl
    {
        public Color DeclinedColor { get; set; }
        public Color SelectedColor { get; set; }

        public ListView.ListViewItemCollection Products
        {
            get
            {
                return lstProducts.Items;
            }
        }

        public ValidateRemaingParcelsControl()
        {
            try
            {
                DeclinedColor = Color.Pink;
                SelectedColor = Color.LightGreen;
                InitializeComponent();
                // Replaces the designer's first column header with the configured name; any
                // failure here goes to ExceptionHandling instead of leaving the constructor.
                colProduct.Text = AppConfig.ProductName;
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }
    }
}
