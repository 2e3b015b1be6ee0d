/*
 * Holds the data entries recorded for one parameter id, copying the supplied sequence into a
 * private array. Merge combines two collections that have the same id into a new collection. It
 * places this collection's entries ahead of the other's, so neither input is changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    public sealed class ParameterStateCollection
    {
        public ParameterStateCollection(ParameterId parameterId, IEnumerable<ParameterData> states = null)
        {
            this.parameterId = parameterId;
            // ToArray copies the entries now, so later changes to the source sequence do not reach
            // this collection. A null input stays null, and States presents it as an empty
            // sequence.
            this.states = ((states != null) ? states.ToArray<ParameterData>() : null);
        }

        public ParameterId ParameterId => parameterId;

        public IEnumerable<ParameterData> States => states ?? Enumerable.Empty<ParameterData>();

        public ParameterStateCollection Merge(ParameterStateCollection other)
        {
            PriroraAssert.Assert(other != null);
            // Collections with different ids are not merged, and the caller receives null instead
            // of an exception.
            if (other.ParameterId != this.ParameterId)
            {
                return null;
            }
            ParameterData[] parameterDataArray = other.States.ToArray<ParameterData>();

            // When the other collection contributes nothing, this same instance is returned, not a
            // copy.
            if (parameterDataArray.Length == 0)
            {
                return this;
            }
            IEnumerable<ParameterData> enumerate;
            // Flatten receives this collection's states first and the other's second. When this
            // collection has no states, the other's array is used on its own.
            if (states != null)
            {
                enumerate = Enumerables.Flatten<ParameterData>(new IEnumerable<ParameterData>[]
                {
                    states,
                    parameterDataArray
                });
            }
            else
            {
                IEnumerable<ParameterData> parameterData = parameterDataArray;
                enumerate = parameterData;
            }
            IEnumerable<ParameterData> mergedStates = enumerate;
            // The constructor copies the combined sequence into a fresh array.
            return new ParameterStateCollection(ParameterId, mergedStates);
        }

        public override string ToString()
        {
            // Prints the parameter id on one line and the rendered states on the next.
            return new StringBuilder().AppendLine(ParameterId.ToString()).AppendLine
(States.AsString(true, false, " ", null, null)).ToString();
        }

        private readonly ParameterId parameterId;

        private readonly ParameterData[] states;
    }
}
