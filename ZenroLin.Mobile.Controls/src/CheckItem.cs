/*
 * Holds one row of the check list. The allocated, absent and used quantities and the reason code
 * are stored as the text of subitems 1 to 4, in column order, while StatusCode, ID and HasDbValue
 * are plain properties. Every setter of those four values recomputes the available quantity and
 * sets ImageIndex from Status. Status reads ParentControl.Mode, so ParentControl must be set
 * before any of them is assigned.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile;

namespace ZenroLin.Mobile.Controls
{
    public class CheckItem : ListViewItem
    {
        private double? quantityAvailable;

        public Guid ID { get; set; }
        public AbsentItemCheckControl ParentControl { get; set; }

        public double? QuantityAllocated
        {
            get
            {
                if (base.SubItems.Count >= 2)
                {
                    return CoreConvert.ChangeType<double?>(base.SubItems[1].Text);
                }
                return null;
            }
            set
            {
                // A missing subitem is appended, not placed at its index, so the columns come out
                // right only when they are set in order: allocated, absent, used, reason.
                if (base.SubItems.Count >= 2)
                {
                    base.SubItems[1].Text = CoreConvert.ChangeType<string>(value);
                }
                else
                {
                    base.SubItems.Add(CoreConvert.ChangeType<string>(value));
                }
                EnsureImageIndex();
            }
        }

        public double? QuantityAvailable
        {
            get
            {
                return quantityAvailable;
            }
            set
            {
                // The assigned value does not last: EnsureImageIndex recomputes it from the
                // subitems, so the getter returns allocated minus used minus absent.
                quantityAvailable = value;
                EnsureImageIndex();
            }
        }

        public double? QuantityUsed
        {
            get
            {
                if (base.SubItems.Count >= 4)
                {
                    return CoreConvert.ChangeType<double?>(base.SubItems[3].Text);
                }
                return null;
            }
            set
            {
                if (base.SubItems.Count >= 4)
                {
                    base.SubItems[3].Text = CoreConvert.ChangeType<string>(value);
                }
                else
                {
                    base.SubItems.Add(CoreConvert.ChangeType<string>(value));
                }
                EnsureImageIndex();
                
            }
        }

        public double? QuantityAbsent
        {
            get
            {
                if (base.SubItems.Count >= 3)
                {
                    return CoreConvert.ChangeType<double?>(base.SubItems[2].Text);
                }
                return null;
            }
            set
            {
                if (base.SubItems.Count >= 3)
                {
                    base.SubItems[2].Text = CoreConvert.ChangeType<string>(value);
                }
                else
                {
                    base.SubItems.Add(CoreConvert.ChangeType<string>(value));
                }
                EnsureImageIndex();
            }
        }

        public string ReasonCode
        {
            get
            {
                if (base.SubItems.Count >= 5)
                {
                    return base.SubItems[4].Text;
                }
                return null;
            }
            set
            {
                if (base.SubItems.Count >= 5)
                {
                    base.SubItems[4].Text = value;
                }
                else
                {
                    base.SubItems.Add(value);
                }
                EnsureImageIndex();
            }
        }

        public string StatusCode { get; set; }

        public bool HasDbValue { get; set; }

        private void EnsureImageIndex()
        {
            // Uses lifted arithmetic: a null allocated quantity leaves available null, and a null
            // used or absent quantity is skipped. Allocated 10, used 4 and absent 1 give 5.
            quantityAvailable = QuantityAllocated;
            if (QuantityUsed != null)
            {
                quantityAvailable -= QuantityUsed;
            }
            if (QuantityAbsent != null)
            {
                quantityAvailable -= QuantityAbsent;
            }
            this.ImageIndex = Status();
        }

        /// <summary>
        /// Returns the index of the row's image in the list view's image list. It is virtual, so a
        /// subclass can map rows differently. Any comparison that involves null is false.
        /// </summary>
        public virtual int Status()
        {
            switch (ParentControl.Mode)
            {
                case enumAbsentItemCheckMode.Absent:
                    // Absent mode: a zero absent quantity gives 1. Used above allocated minus
                    // absent gives 3, for example allocated 5, absent 2 and used 4. No reason and
                    // no used quantity leaves 0; anything else gives 2.
                    if (QuantityAbsent == 0)
                    {                        
                        return 1;
                    }
                    if(QuantityUsed > (QuantityAllocated - QuantityAbsent))
                    {
                        return 3;
                    }
                    if (string.IsNullOrEmpty(ReasonCode) && QuantityUsed == null)
                    {
                        break;
                    }
                    return 2;
                case enumAbsentItemCheckMode.Used:
                    // Used mode: gives 1 when the used quantity is positive and equals allocated
                    // minus absent, with none counting as 0, for example 5, 2 and 3. Otherwise, a
                    // status other than SelectUseStatusCode gives 2, and everything else gives 0.
                    if (QuantityUsed != null && QuantityUsed > 0)
                    {
                        if ((QuantityAllocated - (QuantityAbsent ?? 0)) == QuantityUsed) return 1;
                    }
                    if (!string.IsNullOrEmpty(StatusCode) && StatusCode != ParentControl.SelectUseStatusCode)
                        return 2;
                    break;
            }
            return 0;
        }
    }
}
