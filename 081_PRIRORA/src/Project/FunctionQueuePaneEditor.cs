/*
 * Builds an ordered list of work elements that clear every project item on one proxy client, then
 * runs them one at a time in list order and records each element's user description as feedback.
 * The sequence is a start callback, switching async off, one clear request per item in reverse
 * order, an end callback, and a return to normal command mode. With WaitForAsyncTasks it also adds
 * a GC mode request after async is switched off, and after the end callback it adds the CopyAction
 * elements and a second GC mode request.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
namespace Project
{
    internal class FunctionQueuePaneEditor : ProjectEventArgsPaneEditor
    {
        private readonly ClearWaitBehaviour waitBehaviour;
        /// <summary>
        /// The behaviour is fixed per instance and decides both the callback variants and whether
        /// the extra GC and copy steps are built.
        /// </summary>
        public FunctionQueuePaneEditor(WorkElement parent, string description, ProxyClient proxy, ClearWaitBehaviour behaviour) : base(parent, description, proxy) => waitBehaviour = behaviour;
        protected override void DoTheWork()
        {
            foreach (WorkElement element in BuildWorkElements())
            {
                element.Run();
                FeedbackData.Add(new WorkElementStringData() { StringData = element.Info.UserDescription });
            }
        }

        private IEnumerable<WorkElement> BuildWorkElements()
        {
            List<WorkElement> list = new List<WorkElement>();
            // Any behaviour other than WaitForAsyncTasks leaves flag false, so the
            // NoSolutionUnload / NoSolutionRebuild callback variants are used and no GC mode or
            // copy elements are added.
            bool flag = waitBehaviour == ClearWaitBehaviour.WaitForAsyncTasks;
            CallbackOpType type = flag ? CallbackOpType.FullSolutionUnloadStart : CallbackOpType.FullSolutionUnloadStartNoSolutionUnload;
            list.Add(new IconPaneEditor(this, type, Proxy.Details));
            list.Add(new ClientWorkElement(this, Proxy, new CommandModeWorkRequest(Proxy.Details.TagName, CommandMode.DisableAsync)));
            if (flag)
            {
                list.Add(new ClientWorkElement(this, Proxy, new SetInteractiveGcModeWorkRequest(Proxy.Details.TagName)));
            }
            List<ProjectItemStatusData> projectItemDatas = AllocateDeployment();
            // The static Enumerable.Reverse gives a reversed sequence, unlike List<T>.Reverse,
            // which would reorder projectItemDatas in place and return nothing; the original order
            // is still needed for CopyAction below.
            IEnumerable<ProjectItemStatusData> clearOrder = Enumerable.Reverse(projectItemDatas);
            // For items [A, B, C], the clear requests come out as C, B, A.
            list.AddRange(CreateClearElements(clearOrder));
            type = (flag ? CallbackOpType.FullSolutionUnloadEnd : CallbackOpType.FullSolutionUnloadEndNoSolutionRebuild);
            list.Add(new IconPaneEditor(this, type, Proxy.Details));
            if (flag)
            {
                list.AddRange(CopyAction(projectItemDatas));
                list.Add(new ClientWorkElement(this, Proxy, new SetLowLatencyGcModeWorkRequest(Proxy.Details.TagName)));
            }
            // Normal mode is restored last on both branches, undoing the DisableAsync request
            // queued at the start.
            list.Add(new ClientWorkElement(this, Proxy, new CommandModeWorkRequest(Proxy.Details.TagName, CommandMode.Normal)));
            return list;
        }

        /// <summary>
        /// ToList builds all clear elements here, before any element in the list has run.
        /// </summary>
        private IEnumerable<ClientWorkElement> CreateClearElements(IEnumerable<ProjectItemStatusData> items) => items.Select(CreateClearElement).ToList();
        private ClientWorkElement CreateClearElement(ProjectItemStatusData item) => new ClientWorkElement(this, Proxy, new ClearWorkRequest(item.ItemName, Proxy.Details.TagName));
    }
}
