/*
 * Models a remaining-stock row with product code, remaining quantity and status code in subitem
 * columns 0 to 2. The barcode falls back to the product code. No dirty flag is kept. Only the
 * status setter refreshes the row icon.
 */
using System.Windows.Forms;
using ZenroLin.Mobile;

namespace ZenroLin.Mobile.Controls 
{
	public class RemainingProduct : ListViewItem,IHasKey
	{
		private string productBarCode = string.Empty;

		/// <summary>
		/// Initializes a new instance of the RemainingProduct class
		/// </summary>
		public RemainingProduct()
		{
			for (int x = 0; x < 3; x++)
				SubItems.Add("");
		}

		public string Key
		{
			get{ return ProductBarCode; }
		}
		public string ProductCode
		{
			get{ return SubItems[0].Text; }
			set{ SubItems[0].Text = value; }
		}
		public string ProductBarCode
		{
			get { 
				if (string.IsNullOrEmpty(productBarCode))
					return ProductCode;
				return productBarCode;
			}
			set{productBarCode = value;}
		}
		public int QuantityRemaining
		{
			get
			{
				return CoreConvert.ToInt32EmptyToZero(SubItems[1].Text);
			}
			set
			{
				SubItems[1].Text = value.ToString();
			}
		}
		public string ProductDescription{ get; set; }
		public string StatusCode
		{
			get
			{
				return SubItems[2].Text;
			}
			set
			{
				SubItems[2].Text = value;
				ImageIndex= ImageStatus;
			}
		}
		
		public int ImageStatus{get{
			// No status gives icon 3, and any status gives 2.
			if (string.IsNullOrEmpty(StatusCode))
				return 3;
			return 2;
		}}
	}
}
