/*
 * Lists distance units, each described by the same abbreviation as its member name.
 */
using System.ComponentModel;

namespace PelnoDor.Models
{
    public enum UnitDistanceEnum
    {
        [Description("cm")]
        cm,
        [Description("mm")]
        mm,
        [Description("m")]
        m
    }

}
