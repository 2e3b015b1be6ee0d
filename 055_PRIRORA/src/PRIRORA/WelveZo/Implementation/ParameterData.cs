/*
 * Base record for a parameter's value. It holds an arbitrary state object and a result code that
 * defaults to Success. Subclasses override BuildComponentId to add channel or domain addressing to
 * the plain parameter id used here.
 */
using System.Text;

namespace PRIRORA.WelveZo.Implementation
{
    public class ParameterData
    {
        /// <summary>
        /// Chains to the two-argument constructor with Success. The fields end up with the same
        /// values as when that constructor is called directly.
        /// </summary>
        public ParameterData(object state) : this(ResultCode.Success, state)
        {
            this.state = state;
            resultCode = ResultCode.Success;
        }

        public ParameterData(ResultCode resultCode, object state)
        {
            this.resultCode = resultCode;
            this.state = state;
        }

        public object State => state;

        public ResultCode ResultCode => resultCode;

        public virtual ComponentId BuildComponentId(ParameterId parameterId)
        {
            return new ComponentId(parameterId);
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // The state is appended as " [state]" with a leading space. A null state with a
            // Success result gives an empty string.
            if (State != null)
            {
                stringBuilder.Append(" [").Append(State).Append("]");
            }

            if (ResultCode != ResultCode.Success)
            {
                stringBuilder.Append("[Result: ").Append(ResultCode).Append("]");
            }

            return stringBuilder.ToString();
        }

        public const ResultCode DefaultResultCode = ResultCode.Success;

        private readonly object state;

        private readonly ResultCode resultCode;
    }
}
