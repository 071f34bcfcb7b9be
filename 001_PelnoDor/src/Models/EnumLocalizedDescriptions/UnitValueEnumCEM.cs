/*
 * Lists units for measured values with each printable symbol as its Description; the member names
 * spell units out, so the names and symbols differ.
 */
using System.ComponentModel;

namespace PelnoDor.Models
{
    public enum UnitValueEnumCEM
    {
        [Description("%")]
        Percentage,
        [Description("µT")]
        MicroTesla,
        [Description("mT")]
        MilliTesla,
        [Description("T")]
        Tesla,
        [Description("A/m")]
        AmperePerMeter,
        [Description("V/m")]
        VoltPerMeter,
        [Description("kV/m")]
        KiloVoltPerMeter
    }

}
