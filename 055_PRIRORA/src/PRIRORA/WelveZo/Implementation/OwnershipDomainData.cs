/*
 * Parameter data tied to an ownership domain. It adds a required Domain to ParameterData. It
 * builds component ids from the parameter id together with the domain's Id and Index, rather than
 * from the parameter id alone.
 */
using System;
using System.Text;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    public class OwnershipDomainData : ParameterData
    {
        public OwnershipDomainData(Domain domain, object state) : base(state)
        {
            PriroraAssert.Assert(domain != null);

            this.domain = domain;
        }

        /// <summary>
        /// This constructor is the same as the first one but carries an explicit result code
        /// instead of the default Success.
        /// </summary>
        public OwnershipDomainData(Domain domain, ResultCode resultCode, object state) : base(resultCode, state)
        {
            PriroraAssert.Assert(domain != null);

            this.domain = domain;
        }

        public Domain Domain => domain;

        public override ComponentId BuildComponentId(ParameterId parameterId)
        {
            return new ComponentId(parameterId, Domain.Id, Domain.Index);
        }

        public override string ToString()
        {
            // The output follows the base format with the domain placed in front. For example, a
            // domain with a null state and a Success result prints only the domain.
            StringBuilder stringBuilder = new StringBuilder();

            if (Domain != null)
            {
                stringBuilder.Append(Domain);
            }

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

        private readonly Domain domain;
    }
}
