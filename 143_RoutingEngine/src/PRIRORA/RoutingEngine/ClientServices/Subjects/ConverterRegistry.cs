using System.Collections.Generic ;

namespace PRIRORA.RoutingEngine.ClientServices.Subjects
{
    /// <summary>
    /// Registry of subject to domain converters keyed by "T"
    /// </summary>
    public class ConverterRegistry<T>
    {
        /// <summary>
        /// Holds all registered routing subject converters
        /// </summary>
        private readonly Dictionary<T , ConvertRoutingSubjectToDomain> converters = new Dictionary<T , ConvertRoutingSubjectToDomain>() ;


        /// <summary>
        /// Registers the converter for each of the given keys
        /// </summary>
        public void Register(IEnumerable<T> keys, ConvertRoutingSubjectToDomain converter)
        {
            // Add throws on a key that is already registered, and keys added before it stay
            // registered.
            foreach (var key in keys)
                converters.Add(key , converter) ;
        }

        /// <summary>
        /// Get registered converter given subject type
        /// </summary>
        public ConvertRoutingSubjectToDomain GetConverter(T key) => converters.ContainsKey(key) ? converters[key] : null ;
    }
}
