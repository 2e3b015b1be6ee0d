/*
 * Carries one dialog request from the caller to the manager and brings back the user's reply.
 * Every constructor reaches CopyOptions exactly once, so the response handler is subscribed once.
 * The constructors differ only in display scope: system-wide, an explicit scope, or
 * address-specific with an IP list. Invoking OnResponseReceived stores the reply in Response and
 * signals an auto-reset event, which WaitForResponseData blocks on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ModalDialogLib
{
    public class RequestData
    {
        /// <summary>
        /// Auto-reset: one Set releases a single waiter and then resets. A Set that arrives before
        /// anyone waits makes the next wait return at once.
        /// </summary>
        private readonly AutoResetEvent _responseDataAvailable = new AutoResetEvent(false);

        public RequestData(DialogType type, string titleText, string bodyText)
        {
            CopyOptions(type, titleText, bodyText, new List<ComponentType>());
            // Both scopes default to SystemWide, and IpAddressList stays null.
            ButtonDisplayScope = DialogDisplayScope = NetworkDisplayScope.SystemWide;
        }

        public RequestData(DialogType type, string titleText, string bodyText, List<ComponentType> targetApps)
        {
            CopyOptions(type, titleText, bodyText, targetApps);
            ButtonDisplayScope = DialogDisplayScope = NetworkDisplayScope.SystemWide;
        }

        public RequestData(DialogType type, string titleText, string bodyText, NetworkDisplayScope netScope,
            List<ComponentType> targetApps) : this(type, titleText, bodyText, targetApps)
        {
            // The chained constructor has already set SystemWide, and this overwrites it with the
            // given scope.
            DialogDisplayScope = ButtonDisplayScope = netScope;
        }

        public RequestData(DialogType type, string titleText, string bodyText, List<string> ipAddressList) : this(type,
            titleText, bodyText, new List<ComponentType>())
        {
            // Address-specific requests without explicit targets get an empty list, meaning all
            // components.
            DialogDisplayScope = ButtonDisplayScope = NetworkDisplayScope.IpAddressSpecific;
            IpAddressList = ipAddressList;
        }

        public RequestData(DialogType type, string titleText, string bodyText, List<string> ipAddressList,
            List<ComponentType> targetApps) : this(type, titleText, bodyText, targetApps)
        {
            DialogDisplayScope = ButtonDisplayScope = NetworkDisplayScope.IpAddressSpecific;
            IpAddressList = ipAddressList;
        }

        private void CopyOptions(DialogType type, string titleText, string bodyText, List<ComponentType> targetApps)
        {
            DialogId = Guid.Empty;
            DialogType = type;
            // UserPrompt defaults to an OK button, and every other type has no buttons.
            ButtonType = type == DialogType.UserPrompt ? UserPromptButtonType.Ok : UserPromptButtonType.None;
            TitleText = titleText;
            BodyText = bodyText;
            // Placeholder response with type None until a real reply arrives.
            Response = new DialogResponseData(Guid.Empty, ResponseType.None, "");
            OnResponseReceived += InsertEditor;
            // A null target list becomes empty, which means every component.
            TargetApps = targetApps ?? new List<ComponentType>();
        }

        public DialogType DialogType { get; private set; }
        public Guid DialogId { get; set; }
        public NetworkDisplayScope DialogDisplayScope { get; set; }
        public UserPromptButtonType ButtonType { get; set; }
        public NetworkDisplayScope ButtonDisplayScope { get; private set; }
        public List<string> IpAddressList { get; private set; }
        public List<ComponentType> TargetApps { get; private set; }
        public string TitleText { get; set; }
        public string BodyText { get; set; }
        public float Progress { get; set; }
        public DialogResponse OnResponseReceived { get; set; }
        public DialogResponseData Response { get; private set; }

        /// <summary>
        /// -1 waits without limit. A finite timeout returns false if no reply arrives in time.
        /// </summary>
        public bool WaitForResponseData(int milliSec = -1)
        {
            return _responseDataAvailable.WaitOne(milliSec);
        }

        private void InsertEditor(DialogResponseData responseData)
        {
            Response = responseData;
            _responseDataAvailable.Set();
        }

        public static List<ComponentType> SetupMenuAppComponents()
        {
            // Broadcast-family builds also target Setup.
            if (Options.Options.IsBroadcastFamily)
                return new List<ComponentType>{ComponentType.OnAir, ComponentType.Setup};
            else
                return new List<ComponentType> { ComponentType.OnAir };
        }

        /// <summary>
        /// Empty means every component, because DialogData.IsTargetedToComponent accepts any
        /// component when TargetApps is empty.
        /// </summary>
        public static List<ComponentType> AllAppComponents()
        {
            return new List<ComponentType>();
        }

        public override string ToString()
        {
            return string.Format("ID={0} type={1} Title={2}", DialogId, DialogType, TitleText);
        }
    }
}
