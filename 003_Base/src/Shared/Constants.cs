/*
 * Holds the Zones enum and the hex colour strings used for table legends, status colours, greys,
 * zone colours and report legends. All colours are "#RRGGBB" strings.
 */
namespace PelnoDor.Shared
{
    public sealed class Enums
    {
        public enum Zones
        {
            /// <summary>
            /// NoZone is 0, so an unset Zones value is NoZone. The later members follow in order as
            /// 1 through 6.
            /// </summary>
            NoZone = 0,
            Zone0,
            Zone1a,
            Zone1b,
            Zone2,
            Limbs,
            Conflicted
        }
    }

    /// <summary>
    /// Class containing all global static constants.
    /// </summary>
    public sealed class GlobalConstants
    {
        public const string LegendTableCellSuccessBackgroundColor = "#a9d18d";
        public const string LegendTableCellWarningBackgroundColor = "#ffcc66";
        /// <summary>
        /// This is the same colour as Danger and RedZone1b but in lower case, so a plain string
        /// comparison treats them as different.
        /// </summary>
        public const string LegendTableCellDangerBackgroundColor  = "#c00000";
        public const string LegendTableCellHeaderBackgroundColor  = "#d9d9d9";
        public const string Danger = "#C00000";
        public const string Success = "#008000";
        public const string Warning = "#ffcc66";
        public const string DarkGrey127 = "#7F7F7F";
        public const string LightGrey166 = "#A6A6A6";
        public const string LightGrey217 = "#D9D9D9";
        public const string LightGrey242 = "#F2F2F2";
        public const string DarkGrey = "#44546A";
        public const string White = "#FFFFFF";

        // Zones colors
        public const string GreenZone0 = "#4EA72E";
        /// <summary>
        /// The zone colours match the Zones members Zone0, Zone1a, Zone1b and Zone2 by name. No
        /// colour is defined here for Limbs or Conflicted.
        /// </summary>
        public const string YellowZone1a = "#FFC000";
        public const string RedZone1b = "#C00000";
        public const string VioletZone2 = "#7030A0";

        // Report
        public const string GreenOverviewLegend = "#70AD47";
        public const string RedOverviewLegend = "#C00000";
    }
}
