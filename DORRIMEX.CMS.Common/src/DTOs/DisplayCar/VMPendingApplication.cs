/*
 * Gathers the identifiers, display text, image links, package, status and question-and-answer list
 * of one pending application.
 */
using DORRIMEX.CMS.Common.Enumerations;
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    public class VMPendingApplication
    {
        public Guid ItemId { get; set; }
        public Guid VehicleId { get; set; }
        public Guid GroupId { get; set; }
        public int CustomerId { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string ThumbnailUrl { get; set; }
        public string GroupName { get; set; }
        public string CustomerName { get; set; }
        public string Package { get; set; }
        /// <summary>
        /// Free text held beside Status; nothing here ties it to a particular eEntryStatus value.
        /// </summary>
        public string RejectedReason { get; set; }
        public eEntryStatus Status { get; set; }
        public string AdditionalInformation { get; set; }
        public List<QuestionAndAnswer> QandAs { get; set; }
    }
}
