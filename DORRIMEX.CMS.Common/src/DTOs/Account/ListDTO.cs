/*
 * Holds one page of items of any type T, with Page and MaxPage for paging.
 */
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class ListDTO<T>
    {
        public int Page { get; set; }
        public int MaxPage { get; set; }

        public List<T> Items { get; set; }
    }
}
