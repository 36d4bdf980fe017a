/*
 * A page widget for track statistics: a description, an area type, lap, length, corner, suite and
 * garage texts, and a list of car statistics, each an icon type with content.
 * EnumExtensions.GetDisplayName turns an enum value into its Display name where one is set.
 */
using DORRIMEX.CMS.Common.Widgets;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace DORRIMEX.CMS.Common.Widgets.SelreDor
{
    public class Statistics : PageWidget
    {
        public string StatsDesc {  get; set; }
        public eTrackStatisticType Type { get; set; }
        public string FastestLap { get; set; }
        public string Length { get; set; }
        public string Corners { get; set; }
        public string Suites { get; set; }
        public string Garage { get; set; }
        /// <summary>
        /// Starts as an empty list, so items can be added without a null check.
        /// </summary>
        public List<CarStat> CarStatistics { get; set; } = new();


        /// <summary>
        /// Only the last two values carry Display names; the rest fall back to their plain names in
        /// GetDisplayName.
        /// </summary>
        public enum eTrackStatisticType
        {
            North,
            South,
            West,
            East,
            [Display(Name = "Northern Activity Area")]
            NorthernActivityArea,
            [Display(Name = "Off Road Course")]
            OffRoadCourse
        }
        public enum eIconType
        {
            [Display(Name = "Top Speed")]
            TopSpeed,
            [Display(Name = "0 - 60 MPH")]
            ZeroSixtyMPH,
            [Display(Name = "Engine")]
            Engine,
            [Display(Name = "Paddle Gears")]
            PaddleGears,
            [Display(Name = "Manual Gears")]
            ManualGears,
            [Display(Name = "Chain")]
            Chain,
            [Display(Name = "Maximum Climb Angle")]
            ClimbAngle,
            [Display(Name = "Maximum Side Tilt Angle")]
            SideTiltAngle,
            [Display(Name = "Maximum Wading depth")]
            WadingDepth,
            [Display(Name = "Dual Range 4x4")]
            DualRange,
            [Display(Name = "Four Wheel Front Engine")]
            FourWheelFrontEngine,
            [Display(Name = "Rear Wheel Front Engine")]
            RearWheelFrontEngine,
            [Display(Name = "Rear Wheel Mid Engine")]
            RearWheelMidEngine
        }


        public class CarStat : WidgetItem
        {
            public eIconType Type { get; set; }

            public string Content { get; set; }

            public string AdditionalInfo {  get; set; }

        }
    }

  public static class EnumExtensions
  {
    /// <summary>
    /// Looks up the enum member by its ToString name and reads its DisplayAttribute Name, falling
    /// back to that name, so ZeroSixtyMPH gives "0 - 60 MPH" and North gives "North". A value with
    /// no named member, such as a cast number, yields no member and First throws.
    /// </summary>
    public static string GetDisplayName(this Enum enumValue)
    {
      return enumValue.GetType()
                      .GetMember(enumValue.ToString())
                      .First()
                      .GetCustomAttribute<DisplayAttribute>()?
                      .Name ?? enumValue.ToString();
    }
  }
}
