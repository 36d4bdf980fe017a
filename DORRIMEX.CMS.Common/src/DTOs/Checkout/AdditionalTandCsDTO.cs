/*
 * Holds one terms entry tied to an integer category, with value equality over all four fields.
 */
using System;

namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    public class AdditionalTandCsDTO : IEquatable<AdditionalTandCsDTO>
    {
        public int ProductCatergoryID { get; set; }

        public string Text { get; set; }

        public string Link { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Compares field by field, with string == being ordinal, so separately built entries with
        /// the same category and strings count as equal, for example in HashSet or Distinct through
        /// IEquatable.
        /// </summary>
        public bool Equals(AdditionalTandCsDTO other)
        {
            return ProductCatergoryID == other.ProductCatergoryID
                && Text == other.Text
                && Link == other.Link
                && Name == other.Name;
        }

        /// <summary>
        /// XOR of the four field hashes, with a null string adding 0, so entries equal under Equals
        /// always hash alike; category 5 with all strings null hashes to 5.
        /// </summary>
        public override int GetHashCode()
        {
            int categoryHash = ProductCatergoryID.GetHashCode();
            int textHash = Text == null ? 0 : Text.GetHashCode();
            int linkHash = Link == null ? 0 : Link.GetHashCode();
            int nameHash = Name == null ? 0 : Name.GetHashCode();
            return categoryHash ^ textHash ^ linkHash ^ nameHash;
        }
    }
}
