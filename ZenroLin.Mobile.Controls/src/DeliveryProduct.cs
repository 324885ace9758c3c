/*
 * Models one delivery line as a list-view row, with product code, ordered, collected and delivered
 * quantities and status code in subitem columns 0 to 4. Each setter marks the row dirty. The icon
 * depends only on ordered, delivered and status, so only their setters refresh ImageIndex.
 */
using System.Windows.Forms;
using ZenroLin.Mobile;

namespace ZenroLin.Mobile.Controls 
{
	public class DeliveryProduct : ListViewItem,IHasKey
	{
		private decimal lineNumber;
		private string productDescription;
		private string productBarCode = string.Empty;
		public bool IsDirty{get;set;}

		/// <summary>
		/// Initializes a new instance of the DeliveryProduct class
		/// </summary>
		public DeliveryProduct()
		{
			// Pads the subitems so columns up to 4 exist; empty columns read as 0, so the first
			// icon is 0.
			for (int x = 0; x < 4; x++)
				SubItems.Add("");
			ImageIndex = ImageStatus;
			IsDirty = false;
		}
		public decimal LineNumber{
			get{ return lineNumber;}
			set{ IsDirty =true;lineNumber =value;}
		}
		public string ProductDescription{
			get { return productDescription; }
			set { IsDirty =true;productDescription = value; }
		}
		public string Key
		{
			get{ return ProductBarCode; }
		}
		public string ProductCode
		{
			get{ return SubItems[0].Text; }
			set{ IsDirty =true;SubItems[0].Text = value; }
		}
		public string ProductBarCode
		{
			get { 
				if (string.IsNullOrEmpty(productBarCode))
					return ProductCode;
				return productBarCode;
			}
			set{IsDirty =true;productBarCode = value;}
		}
		public int QuantityOrdered
		{
			get{ return CoreConvert.ToInt32EmptyToZero(SubItems[1].Text); }
			set{ IsDirty =true;SubItems[1].Text = value.ToString(); ImageIndex = ImageStatus; }
		}
		/// <summary>
		/// Gets/Sets the QuantityCollected
		/// </summary>
		public int QuantityCollected
		{
			get{ return CoreConvert.ToInt32EmptyToZero(SubItems[2].Text); }
			set{ IsDirty =true;SubItems[2].Text = value.ToString(); }
		}
		/// <summary>
		/// Gets/Sets the QuantityDelivered
		/// </summary>
		public int QuantityDelivered
		{
			get{ return CoreConvert.ToInt32EmptyToZero(SubItems[3].Text); }
			set
			{
				IsDirty = true;SubItems[3].Text = value.ToString();
				ImageIndex = ImageStatus;
			}
		}
		public string StatusCode
		{
			get
			{
				return SubItems[4].Text;
			}
			set
			{
				IsDirty = true;SubItems[4].Text = value;
				ImageIndex = ImageStatus;
			}
		}
		public int ImageStatus{get{
			// "_OK" or a full delivery gives icon 0, any other status 1, and a short delivery
			// without status 2.
			if (QuantityOrdered == QuantityDelivered || StatusCode == "_OK")
				return 0;
			else if (!string.IsNullOrEmpty(StatusCode))
				return 1;
			return 2;
		}}
		public bool LineValid{ get{ 
			// Example: ordered 5 and delivered 3 needs a status to be valid; equal counts need no
			// status or "_OK".
			return	(((QuantityOrdered == QuantityDelivered && string.IsNullOrEmpty(StatusCode)) || StatusCode == "_OK")
					|| (!string.IsNullOrEmpty(StatusCode) && QuantityDelivered < QuantityOrdered));
		}}
	}
}
