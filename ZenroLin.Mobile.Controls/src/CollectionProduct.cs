/*
 * Models one product line of a collection as a list-view row. Product code, ordered quantity,
 * total collected and status code live in subitem columns 0 to 3, and everything else lives in
 * fields. Every setter marks the row dirty. The setters for ordered quantity, total and status
 * refresh ImageIndex from ImageStatus. Collected and additional quantities are summed into the
 * total column.
 */
using System.Windows.Forms;
using ZenroLin.Mobile;

namespace ZenroLin.Mobile.Controls 
{
	public class CollectionProduct : ListViewItem,IHasKey
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the CollectionProduct class
		/// </summary>
		public CollectionProduct()
		{
			// Pads the subitems so the indexed accessors below have columns to use, then marks the
			// new row as clean.
			for (int x = 0; x < 4; x++)
				SubItems.Add("");
			IsDirty = false;
		}

		#endregion

		private string productBarCode = string.Empty;
		public bool IsDirty{get;set;}
		private decimal lineNumber = 0;
		public decimal LineNumber {
			get{ return lineNumber;}
			set{ IsDirty =true;lineNumber =value;}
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
				// An empty barcode falls back to the product code, so Key still identifies the
				// row.
				if (string.IsNullOrEmpty(productBarCode))
					return ProductCode;
				return productBarCode;
			}
			set{IsDirty =true;productBarCode = value;}
		}
		public int QuantityOrdered
		{
			get {
				// A "?" column, written by setting -1, reads as 1 here; UnknownOrderQuantity tests
				// for the same text.
				if (SubItems[1].Text == "?")
					return 1;
				return CoreConvert.ToInt32EmptyToZero(SubItems[1].Text); 
			}
			set{
				IsDirty =true;
				if (value == -1)
					SubItems[1].Text = "?";
				else
					SubItems[1].Text = value.ToString(); 
				ImageIndex = ImageStatus;
			}
		}
		/// <summary>
		/// Gets/Sets the QuantityCollected
		/// </summary>
		int quantityCollected = 0;
		public int QuantityCollected
		{
			get{ return quantityCollected; }
			set
			{ 
				IsDirty =true;
				quantityCollected = value;
				// Example: QuantityCollected 3 with AdditionalCollected 2 writes 5 into the total
				// column.
				TotalCollected = QuantityCollected + additionalCollected;
			}
		}
		int additionalCollected=0;
		public int AdditionalCollected
		{
			get{ return additionalCollected; }
			set
			{ 
				IsDirty =true;
				additionalCollected= value;
				TotalCollected = QuantityCollected + additionalCollected;
			}
		}
		public int TotalCollected
		{
			get { 
				// A status beginning "[*]" makes the total report the ordered quantity instead of
				// the column.
				if (!string.IsNullOrEmpty(StatusCode) && StatusCode.StartsWith("[*]"))
					return	QuantityOrdered;
				return CoreConvert.ToInt32EmptyToZero(SubItems[2].Text); 
			}
			set{
				// Zero clears both backing fields directly, bypassing their setters, which would
				// call back into this one.
				IsDirty =true;if (value == 0)
				{
					additionalCollected =0;
					quantityCollected =0;
				}
				SubItems[2].Text = value.ToString();
				ImageIndex = ImageStatus;
			}
		}
		private string productInfo;
		public string ProductInfo
		{
			get { return productInfo; }
			set { IsDirty =true;productInfo = value; }
		}
		private string productDescription;
		public string ProductDescription{
			get { return productDescription; }
			set { IsDirty =true;productDescription = value; }
		}
		public string StatusCode
		{
			get
			{
				return SubItems[3].Text;
			}
			set
			{
				IsDirty = true;SubItems[3].Text = value;
				ImageIndex = ImageStatus;
			}
		}
		string prefix= "_c";

		public int ImageStatus{get{
			// Priority is added 3, any status 2, ordered equal to collected 1, else 0;
			// AdditionalCollected is not compared.
			if (Added)
				return 3;
			if (!string.IsNullOrEmpty(StatusCode))
				return 2;
			if (QuantityOrdered == QuantityCollected)
				return 1;
			return 0;
		}}
		public bool LineValid{ get{ 
			if (UnknownOrderQuantity)
				return (QuantityCollected > 0 &&
					(string.IsNullOrEmpty(StatusCode) || StatusCode.StartsWith("[*]"))
					|| (!string.IsNullOrEmpty(StatusCode)));
			// Example: ordered 5, collected 3 and no status is invalid; a status or the Added flag
			// makes it valid.
			return	((QuantityOrdered == QuantityCollected && (string.IsNullOrEmpty(StatusCode) || StatusCode.StartsWith("[*]")))
					|| (!string.IsNullOrEmpty(StatusCode) && QuantityOrdered != QuantityCollected) ||
					Added);
		}}
		public bool AllCollected{ get{
			if (!string.IsNullOrEmpty(StatusCode) && StatusCode.StartsWith("[*]"))
				return	true;
			if (UnknownOrderQuantity)
				return QuantityCollected >0;
			return QuantityOrdered == QuantityCollected;
		}}
		bool added = false ;
		public	bool Added{
			get{ return added; }
			set{IsDirty = true;
			    added = value;
			}
		}

		public	bool UnknownOrderQuantity{ get{ return SubItems[1].Text == "?";}}
	}
}
