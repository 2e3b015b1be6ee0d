using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    public interface ILaw
    {
        /// <summary>
        /// Converts between a control position and a function value, in both directions.
        /// </summary>
        double ControlToFunction(double controlPosition);

        double FunctionToControl(double functionValue);

        bool UseMe(PrepareEventArgs prepareEventArgs);
    }
}
