using System;
using System.Collections.Generic;
using System.Diagnostics;
using DanteFacade;
using DanteFacade.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DanteFacade.Tests
{
    /// <summary>Steps the Dante event loop so that native callbacks are delivered.</summary>
    class TestRuntime : DanteRuntime
    {
        public TestRuntime(DapiEnvironment dapiEnvironment) : base(dapiEnvironment, new TraceSource("DanteFacade.Tests"))
        {
        }

        protected override bool RuntimeWorkIsAvailable() => false;

        protected override void RuntimeSubmitExternalRequests(uint remainingMs) { }

        public void Pump(int steps = 3)
        {
            DanteEventLoop(() => steps-- > 0);
        }
    }
}
