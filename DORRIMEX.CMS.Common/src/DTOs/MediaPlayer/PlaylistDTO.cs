namespace DORRIMEX.CMS.Common.DTOs.MediaPlayer
{
    /// <summary>
    /// Represents a playlist
    /// </summary>
    public class PlaylistDTO
    {
        /// <summary>
        /// Represents a playlist item (item to play in rotation)
        /// </summary>
        public class ItemDTO
        {
            /// <summary>
            /// The display name for this item
            /// </summary>
            public string? Name { get; set; }
            /// <summary>
            /// Media type flags for the item. Nothing in this type stops more than one being set,
            /// so a consumer must pick an order in which to test them.
            /// </summary>
            public bool IsAudio { get; set; }
            public bool IsNdi { get; set; }
            public bool IsVideo { get; set; }
            public bool IsImage { get; set; }
            /// <summary>
            /// The media location for the item.
            /// </summary>
            public string? Url { get; set; }

            /// <summary>
            /// The display duration
            /// </summary>
            public int DisplayTime { get; set; }
            /// <summary>
            /// A timestamp for the item. Its kind (UTC or local) is not fixed here and follows
            /// whatever the sender serialized.
            /// </summary>
            public DateTime Time { get; set; }
        }

        /// <summary>
        /// The playlist identifier
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The advert interval
        /// </summary>
        public int AdvertInterval { get; set; }

        /// <summary>
        /// Determines if videos should be played in full screen
        /// </summary>
        public bool FullScreen { get; set; }

        /// <summary>
        /// The media display width
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// The media display height
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// List of playlist items
        /// </summary>
        public List<ItemDTO>? Items { get; set; }

        /// <summary>
        /// List of playlist adverts
        /// </summary>
        public List<ItemDTO>? Adverts { get; set; }
    }
}
