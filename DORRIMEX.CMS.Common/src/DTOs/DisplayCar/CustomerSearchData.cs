namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents customer search data
    /// </summary>
    public class CustomerSearchData
    {
        /// <summary>
        /// Represents the search filter
        /// </summary>
        public class SearchFilter
        {
            /// <summary>
            /// The customer first name
            /// </summary>
            public string? FirstName { get; set; }

            /// <summary>
            /// The customer last name
            /// </summary>
            public string? Surname { get; set; }

            /// <summary>
            /// The customer email address
            /// </summary>
            public string? EmailAddress { get; set; }

            /// <summary>
            /// The customer postcode
            /// </summary>
            public string? Postcode { get; set; }

            /// <summary>
            /// The customer phone number
            /// </summary>
            public string? PhoneNumber { get; set; }

            /// <summary>
            /// The vehicle registration
            /// </summary>
            public string? Registration { get; set; }

            /// <summary>
            /// The order number
            /// </summary>
            public string? OrderId { get; set; }

            /// <summary>
            /// Informs the page to only include display car vehicles in the results
            /// </summary>
            public bool IncludeDisplayCarOnly { get; set; }

            /// <summary>
            /// Informs if no search filter has been specified (used to clear the search results)
            /// </summary>
            public bool Empty => string.IsNullOrWhiteSpace(FirstName + Surname + EmailAddress + Postcode + PhoneNumber + Registration + OrderId);
        }

        /// <summary>
        /// The search filter
        /// </summary>
        public SearchFilter Filter { get; set; }

        /// <summary>
        /// This page be default will hold one item, first page starting point. As the user
        /// navigates the collection will grow for navigation to be possible. At the end of 
        /// a search, this list will have one more entry than the total page count, so that
        /// the MoveLast command works as excpected.
        /// </summary>
        public List<CustomerDTO> PageKeys { get; set; }

        /// <summary>
        /// The search page size
        /// </summary>
        public int PageSize { get; private set; }

        /// <summary>
        /// The search page index
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// Informs if this is the first search results page
        /// </summary>
        public bool IsFirstPage => Page == 0;

        /// <summary>
        /// Informs if this is the last search results page
        /// </summary>
        public bool IsLastPage => Page == PageKeys.Count - 1;

        /// <summary>
        /// The search results returned for this page.
        /// </summary>
        public List<CustomerDTO> PageResults { get; set; }

        /// <summary>
        /// The search results page count
        /// </summary>
        public int PageCount => PageKeys.Count;

        /// <summary>
        /// Determines if a filter has been set
        /// </summary>
        public bool HasFilter => !string.IsNullOrWhiteSpace(Filter.EmailAddress) || !string.IsNullOrWhiteSpace(Filter.FirstName) || !string.IsNullOrWhiteSpace(Filter.Surname) || !string.IsNullOrWhiteSpace(Filter.Postcode) || !string.IsNullOrWhiteSpace(Filter.PhoneNumber);

        /// <summary>
        /// PageSize can only be set here. Keys start with one blank CustomerDTO as the first page
        /// starting point, so PageCount begins at 1 and IsLastPage is true on page 0 until more
        /// keys are added.
        /// </summary>
        public CustomerSearchData(int pageSize)
        {
            // Filter is created up front because HasFilter dereferences it without a null check.
            Filter = new SearchFilter();
            // This value is not validated, so zero or a negative size is stored as given.
            PageSize = pageSize;
            // The first key is an empty customer, meaning "start from the beginning". Each later
            // key marks where the next page starts.
            PageKeys = new List<CustomerDTO>() { new CustomerDTO() };
        }
    }
}
