/*
 * Gives the lettered limits a to o the tissue text in each Description; several members share one
 * text, so looking a member up by its description is ambiguous.
 */
using System.ComponentModel;

namespace PelnoDor.Models
{
    public enum LawLimitEnum
    {
        [Description("Cornea, congiuntiva, cute")]
        a,

        [Description("Cristallino")]
        b,

        [Description("Retina")]
        c,
        [Description("Retina")]
        d,
        [Description("Retina")]
        g,
        [Description("Retina")]
        j,
        [Description("Cornea, cristallino")]
        m,
        [Description("Cornea, cristallino")]
        n,
        [Description("Cute")]
        o
    }

}
