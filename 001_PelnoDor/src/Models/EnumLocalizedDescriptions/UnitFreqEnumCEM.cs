/*
 * Lists frequency units from Hz to GHz, each described by the same symbol as its name.
 */
using System.ComponentModel;

namespace PelnoDor.Models
{
    public enum UnitFreqEnumCEM
    {
        [Description("Hz")]
        Hz,

        [Description("kHz")]
        kHz,

        [Description("MHz")]
        MHz,

        [Description("GHz")]
        GHz
    }

}
