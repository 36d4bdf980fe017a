/*
 * A page widget with everything for one event page: banners, name parts, date, venue, circuit
 * layout and its images, noise limits, breadcrumbs, groups of product variants, a timetable,
 * services and a photo gallery.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Widgets.Shared;
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.TrackEntry
{
    public class EventInfo : PageWidget
    {
        public bool RefreshedPrices { get; set; } = false;

        public string MainImageBanner_Desktop { get; set; }
        public string MainImageBanner_Mobile { get; set; }

        public string EventNamePart1 { get; set; }
        public string EventNamePart2 { get; set; }
        public string EventDate { get; set; }
        public string VenueFullName { get; set; }

        public string CircuitLayout { get; set; }
        public List<PictureDTO> CircuitLayoutImages { get; set; }

        /// <summary>
        /// The four long texts are TranslatedString, so TranslatedStringJsonConverter reads each
        /// from either a plain JSON string or an object, and always writes the object form.
        /// </summary>
        [Translate(IsHtml = true)]
        public TranslatedString Description { get; set; }

        public decimal? NoiseLimitDriveBy { get; set; }
        public decimal? NoiseLimitStatic { get; set; }
        public string LogoImageUrl { get; set; }

        [Translate(IsHtml = true)]
        public TranslatedString TrackdayGuide { get; set; }

        public List<string> Breadcrumbs { get; set; }

        [Translate(IsHtml = true)]
        public TranslatedString ContactDetails { get; set; }

        [Translate(IsHtml = true)]
        public TranslatedString FAQDetails { get; set; }

        public List<GroupDTO> Groups { get; set; }

        public List<TimetableDTO> Timetable { get; set; }
        public bool IsTesting { get; set; } = false;

        public List<ServiceDTO> Services { get; set; }

        /// <summary>
        /// Held as a typed property rather than in a widget list, so it is serialized without going
        /// through PageWidgetListJsonConverter.
        /// </summary>
        public PhotoGallery Gallery { get; set; }


        /// <summary>
        /// Nested DTO texts are plain strings carrying the Translate attribute, not
        /// TranslatedString, so they have no auto-translated flag or checksum.
        /// </summary>
        public class GroupDTO
        {
            public Guid Id { get; set; }

            [Translate(IsHtml = false)]
            public string Name { get; set; }
            [Translate(IsHtml = false)]
            public string Description { get; set; }
            public bool IsCar { get; set; }

            public List<PictureDTO> Pictures { get; set; }
            public List<ProductVariantDTO> Variants { get; set; }
        }

        public class TimetableDTO
        {           
            public string Time { get; set; }

            [Translate(IsHtml = false)]
            public string Name { get; set; }
        }

        public class ServiceDTO
        {
            public List<PictureDTO> Images { get; set; }

            [Translate(IsHtml = false)]
            public string Name { get; set; }

            [Translate(IsHtml = true)]
            public string Description { get; set; }
        }
    }
}
