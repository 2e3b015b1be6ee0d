/*
 * Holds the outcome of an operation: a readonly Result, an optional array of parameter state
 * collections, and a comms contract and result code that can be set after construction. Of the
 * three constructors, only the one taking a collection list runs
 * ResultValidation.ValidateParameterStates. The other two always build a one-element array.
 * ParameterStates hands out a shallow copy of the stored array, and ToString picks its text from
 * Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelveZo.Implementation;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation.Operations
{
    public class Arguments
    {
        #region Constructors

        /// <summary>
        /// Wraps the id in a single collection whose state list is null; no validation runs on this
        /// path.
        /// </summary>
        public Arguments(Result result, ParameterId parameterId)
        {
            Result = result;
            m_ParameterStates = new[] {new ParameterStateCollection(parameterId, null)};
        }

        /// <summary>
        /// The state must be non-null (asserted). It becomes the single ParameterData of a
        /// one-element collection.
        /// </summary>
        public Arguments(Result result, ParameterId parameterId, object state)
        {
            PriroraAssert.Assert(state!=null);
            Result = result;
            m_ParameterStates = new[] {new ParameterStateCollection(parameterId, new[] {new ParameterData(state)})};
        }
        
        /// <summary>
        /// Validation runs before any assignment, so an invalid pairing throws and no object is
        /// made. With null states, m_ParameterStates stays null, which only passes validation for
        /// results other than Get, Set and Update.
        /// </summary>
        public Arguments(Result result, IEnumerable<ParameterStateCollection> parameterStates = null)
        {
            ResultValidation.ValidateParameterStates(result, parameterStates);
            Result = result;
            if (parameterStates!=null) m_ParameterStates = parameterStates.ToArray();
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// <para>
        /// The result of an operation.
        /// </para>
        /// <para>
        /// <list type="table">
        /// <listheader><term>Result</term><description>Description</description></listheader>
        /// <item><term>None</term><description></description></item>
        /// <item><term>Get</term><description></description></item>
        /// <item><term>Set</term><description></description></item>
        /// <item><term>Update</term><description></description></item>
        /// <item><term>BadChecksum</term><description></description></item>
        /// <item><term>DataAssumedCorrupt</term><description></description></item>
        /// </list>
        /// </para>
        /// </summary>
        public readonly Result Result;
        
        public CommsContract CommsContract
        {
            get
            {
                return m_CommsContract;
            }
            set
            {
                m_CommsContract = value;
            }
        }
        
        public ResultCode ResultCode
        {
            get
            {
                return m_ResultCode;
            }
            set
            {
                m_ResultCode = value;
            }
        }
        
        public ParameterStateCollection[] ParameterStates
        {
            get
            {
                if (m_ParameterStates==null) return null;
                // Clone gives a new array holding the same collection references, so callers can't
                // swap entries in the stored array.
                return (ParameterStateCollection[])m_ParameterStates.Clone();
            }
        }
        
        #endregion

        #region ToString

        public override string ToString()
        {
            switch (Result)
            {
                case Result.None:
                    return "No arguments";
                case Result.Get:
                case Result.Set:
                case Result.Update:
                    // The array is non-null here: the first two constructors always set it, and
                    // validation rejects null states for these three results.
                    return String.Format("{0} {1}", Result, m_ParameterStates.AsString(true));                    
                case Result.BadChecksum:
                    return "Bad checksum.";
                case Result.DataAssumedCorrupt:
                    return "Data assumed corrupt";
                case Result.UnhandledResultCode:
                    // ResultCode is whatever was assigned through the property, or the enum's
                    // default if it was never set.
                    return String.Format("Unhandled result code: {0}.", ResultCode);
                default:
                    return String.Format("Unknown result: {0}.", Result);
            }
        }

        #endregion
        #region Private

        /// <summary>
        /// Null only when the third constructor received null states.
        /// </summary>
        private readonly ParameterStateCollection[] m_ParameterStates;
        private CommsContract m_CommsContract;
        private ResultCode m_ResultCode;

        #endregion

    }   // class Arguments
}
