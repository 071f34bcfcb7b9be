/*
 * Scales distances to one common unit and treats measured distances that are not negative as
 * inside.
 */
namespace PelnoDor.Models
{
    internal partial class CEMDocXGenerator
    {
        private double NormalizeDistance(double distance, UnitDistanceEnum unitDistance)
        {
            // Scales to millimetres, so 2.5 m gives 2500; any other unit passes through unchanged.
            switch (unitDistance)
            {
                case UnitDistanceEnum.cm:
                    return distance * 10;
                case UnitDistanceEnum.m:
                    return distance * 1000;
                default:
                    return distance;
            }
        }

        private bool IsDistanceInside(MeasureDescriptorCEM measureDescriptorCEM)
        {
            // Zero counts as inside.
            return measureDescriptorCEM.Distance >= 0;
        }
    }
}
