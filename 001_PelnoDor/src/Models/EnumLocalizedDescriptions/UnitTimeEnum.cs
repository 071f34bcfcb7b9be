/*
 * Lists time units; unlike the sibling unit enums, no member carries a Description attribute.
 */
namespace PelnoDor.Models
{
    public enum UnitTimeEnum
    {
        ore,

        min,

        s
    }

}
