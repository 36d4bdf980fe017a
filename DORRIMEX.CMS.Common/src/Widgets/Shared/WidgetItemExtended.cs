/*
 * A WidgetItem that nests further items of its own type and adds a carousel of plain items,
 * visibility and expansion flags, HTML and an id.
 */
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.Shared
{
    public class WidgetItemExtended : WidgetItem
    {
        public bool Expanded { get; set; }

        public bool Horizontal { get; set; } = true;

        public bool TitleVisible { get; set; } = true;

        public bool EditExpanded { get; set; }

        public List<WidgetItemExtended> Items { get; set; } = new ();

        public bool ImageVisible { get; set; }

        public List<WidgetItem> Carousel { get; set; } = new ();
        public bool CarouselVisible { get; set; }

        /// <summary>
        /// Each new instance gets a fresh random Guid, so one read from JSON without this property
        /// differs on every load.
        /// </summary>
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string Html { get; set; }
        public bool Active { get; set; }
    }


}
