/*
 * Bundles a target device identifier with operation arguments into an immutable instruction. The
 * constructor asserts that both are non-null, and ToString renders both values as text.
 */
using DanteFacade;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    public class Instruction
    {
        public Instruction(DeviceId deviceId, Arguments operationArguments)
        {
            // Both assertions run before any field is assigned.
            PriroraAssert.Assert(deviceId != null, "deviceId is null");
            PriroraAssert.Assert(operationArguments != null, "operationArguments is null");
            this.deviceId = deviceId;
            this.operationArguments = operationArguments;
        }

        public DeviceId DeviceId => deviceId;

        public Arguments OperationArguments => operationArguments;

        public override string ToString()
        {
            return string.Format("PRIRORA Vendor instruction [Device ID: {0}] [arguments: {1}]", DeviceId, OperationArguments);
        }

        private readonly DeviceId deviceId;

        private readonly Arguments operationArguments;
    }
}
