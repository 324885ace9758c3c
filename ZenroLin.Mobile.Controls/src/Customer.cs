/*
 * Plain data holder for a customer, with settable properties and no behaviour;
 * CollectionDocument's AdhocDeliveryCustomer setter copies CustomerID into a list column.
 */
using System;

namespace ZenroLin.Mobile.Controls
{
    public class Customer
    {
        public string CustomerID { get; set; }

        public String Name { get; set; }

        public string ContactName { get; set; }

        public string ContactNumber { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string Address4 { get; set; }

        public string Address5 { get; set; }

        public DateTime? TimeFrom { get; set; }

        public DateTime? TimeTo { get; set; }

        /// <summary>
        /// These coordinates are nullable decimals, unlike the Double coordinates on the document
        /// classes.
        /// </summary>
        public decimal? Longitude { get; set; }

        public decimal? Latitude { get; set; }



        public String PrincipalID { get; set; }

        public int CustomerVisitTypeID { get; set; }


    }
}
