namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    /// <summary>
    /// An answer given on the feedback form.
    /// </summary>
    public class FeedbackAnswerDTO
    {
        /// <summary>
        /// The answer ticked map to Name in the FeedbackDTO
        /// </summary>
        public string Answer { get; set; }

        /// <summary>
        /// Optional addition information if needed
        /// </summary>
        public string AdditionalInfo { get; set; }
    }
}
