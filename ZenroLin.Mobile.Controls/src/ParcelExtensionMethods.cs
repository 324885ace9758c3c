using System.Linq;
using System.Collections.Generic;

namespace ZenroLin.Mobile.Controls {

    public static class ParcelExtensionMethods {

        /// <summary>
        /// A null or empty sequence gives 0. Enumerable.Sum is checked arithmetic, so a total past
        /// int.MaxValue throws OverflowException.
        /// </summary>
        public static int CountQuantityCollected(this IEnumerable<CollectionProduct> parcels) {
            if(parcels == null) return 0;
            return parcels.Sum(p => p.TotalCollected);
        }

        public static int CountQuantityOrdered(this IEnumerable<CollectionProduct> parcels) {
            if(parcels == null) return 0;
            return parcels.Sum(p => p.QuantityOrdered);
        }

        /// <summary>
        /// Every product line of a document, all keys together, key by key as they were added.
        /// </summary>
        public static List<T> AllProductLines<T>(this Dictionary<string, List<T>> products) {
            return products.Values.SelectMany(p => p).ToList();
        }
    }
}
