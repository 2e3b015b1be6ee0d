using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf;
using PRIRORA.AssignerInterface;
using PRIRORA.NetworkTypes;
using Xunit;

namespace AssignerInterface.Tests
{
    public class ContractTests
    {
        [Fact]
        public void AssignerServiceIsADuplexSessionContractWhoseBatchCrossesTheWire()
        {
            var contract = ContractDescription.GetContract(typeof(IAssignerService));
            Assert.Equal(typeof(IAssignerServiceCallback), contract.CallbackContractType);
            Assert.Equal(SessionMode.Required, contract.SessionMode);
            Assert.True(contract.Operations.Single(o => o.Name == "BatchInput").IsOneWay);
            Assert.False(contract.Operations.Single(o => o.Name == "CreateProxyControl").IsInitiating);

            var sent = new AssignerBatchSend(new List<AssignerBatchElem>
            {
                new CreateProxyControlBatchElem(7, new FunctionId("Gain", AssignerRegularity.Global, 2, 3)) { AddTime = 1234 },
            });
            var elem = Assert.IsType<CreateProxyControlBatchElem>(Serializer.DeepClone(sent).Batch.Single());
            Assert.Equal(7, elem.FunctionHandle);
            Assert.Equal(sent.Batch[0].AddTime, elem.AddTime);
            Assert.Equal(new FunctionId("Gain", AssignerRegularity.Global, 2, 3), elem.FunctionId);
        }
    }

    public class SyncContextTests
    {
        [Fact]
        public void SendRunsOnTheQueueThreadAndReturnsOnlyWhenDone()
        {
            using (var context = new AssignerSyncronisationContext("SendTest"))
            {
                int ranOn = 0;
                context.Send(_ => { Thread.Sleep(50); ranOn = Thread.CurrentThread.ManagedThreadId; }, null);
                Assert.NotEqual(0, ranOn);
                Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, ranOn);
            }
        }

        [Fact]
        public void PostedItemsRunInOrderAndAFailingItemDoesNotStopTheQueue()
        {
            using (var context = new AssignerSyncronisationContext("PostTest"))
            using (var done = new ManualResetEventSlim())
            {
                var ran = new List<int>();
                context.Post(_ => ran.Add(1), null);
                context.Post(_ => throw new System.InvalidOperationException("boom"), null);
                context.Post(_ => { ran.Add(2); done.Set(); }, null);
                Assert.True(done.Wait(5000));
                Assert.Equal(new[] { 1, 2 }, ran);
            }
        }

        [Fact]
        public void SendFromTheQueueThreadOrOfAFailingCallbackStillReturns()
        {
            using (var context = new AssignerSyncronisationContext("NestedSendTest"))
            {
                bool innerRan = false;
                var nested = Task.Run(() => context.Send(_ => context.Send(__ => innerRan = true, null), null));
                Assert.True(nested.Wait(5000));
                Assert.True(innerRan);

                var failing = Task.Run(() => context.Send(_ => throw new System.InvalidOperationException("boom"), null));
                Assert.True(failing.Wait(5000));
            }
        }
    }
}
