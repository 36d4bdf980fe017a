/*
 * Compile-time values for the session header name, session ages and extension, a version header, a
 * base product id and a default VAT rate.
 */
using System;

namespace DORRIMEX.CMS.Common
{
    public static class Constants
    {
        public const string SESSION_TOKEN = "Session-Id";
        public const long LONG_SESSION_AGE = 2592000;
        public const long SHORT_SESSION_AGE = 7200;
        /// <summary>
        /// Folds at compile time to 900.
        /// </summary>
        public const long SESSION_EXTENSION = 15 * 60;
        public const Int32 DISPLAY_CAR_BASEPRODUCT_ID = 342;
        public const string VERSION_HEADER = "App-Version";
        public static readonly decimal DEFAULT_VAT_RATE = 20M;


    }
}
