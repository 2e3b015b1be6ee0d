using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Used to perform traditional console storage settings, but scales the value by a factor.
    /// The <see cref="FactorRealSnapshotStorageGenericStorage.ScaleValue"/> method in this implementation of <see cref="ScalableRealSnapshotStorageGenericStorage"/>
    /// multiplies the start value by the ratio of the end value to the original start value, raised to the power of the scale fraction.
    /// </summary>
    /// <seealso cref="ClearOnlyShowfileStorageGenericStorage"/>
    /// <seealso cref="ConsoleStorageGenericStorage"/>
    public class FactorRealSnapshotStorageGenericStorage : ScalableRealSnapshotStorageGenericStorage
    {
        /// <summary>
        /// Creates an instance connected to the parametrised <see cref="RealGenericFunction"/>, the specified <see cref="AutoSection"/> (used to index 
        /// the storage), and whether or not the value should be updated every time the automation component changes.
        /// </summary>
        public FactorRealSnapshotStorageGenericStorage(RealGenericFunction genericFunction, AutoSection autoSection, bool? dynamicallyAutomateValue = null) 
            : base(genericFunction, autoSection, dynamicallyAutomateValue)
        { }

        /// <summary>
        /// Returns <paramref name="newStartValue"/> (or <paramref name="originalStartValue"/> if not given) multiplied by 
        /// (<paramref name="originalEndValue"/> / <paramref name="originalStartValue"/>) raised to the power of <paramref name="scaleFraction"/>.
        /// </summary>
        public override double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1.0, 
                                          double? newStartValue = null) => (newStartValue ?? originalStartValue) * Math.Pow(originalEndValue / originalStartValue, scaleFraction);
    }
}
