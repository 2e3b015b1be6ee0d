using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace ViewModel
{
    internal sealed class EventKvmFunctionsMenuBuilder : MenuBuilderBase
    {
        private MenuListNode urlLength;
        private readonly object namesToken = new object();

        public EventKvmFunctionsMenuBuilder()
        {
        }

        /// <summary>
        /// Built lazily on first access under the lock, so concurrent readers get one shared
        /// branch.
        /// </summary>
        public MenuListNode KvmFunctionsBranch
        {
            get
            {
                lock(namesToken)
                {
                    if(urlLength == null)
                    {
                        SplitVector();
                    }

                    return urlLength;
                }
            }
        }

        private FunctionMenuListNode SelectLine(AssignerRegularity captionSet, int urlInitialized, string generatorID, string rootManager, string versionCache)
        {
            // The function name is composed as "Call<source>To<target>", for example
            // "CallUserPc1ToLeft". The caption also serves as the last argument.
            return new FunctionMenuListNode(new SoftKeyFunctionMenuItem(versionCache, "Call" + generatorID + "To" + rootManager, captionSet, urlInitialized, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, versionCache));
        }

        /// <summary>
        /// Each KVM user gets the same seven routings, keyed by the user number as the regular.
        /// </summary>
        private MenuListNode FreeVector(string captionSet, AssignerRegularity urlInitialized, int generatorID)
        {
            MenuListNode kvmUsers = NavigateBuilder(captionSet);

            kvmUsers.AddChild(SelectLine(urlInitialized, generatorID, "UserPc1", "Left", captionSet + ": PC1 to L"));
            kvmUsers.AddChild(SelectLine(urlInitialized, generatorID, "UserPc1", "Right", captionSet + ": PC1 to R"));
            kvmUsers.AddChild(SelectLine(urlInitialized, generatorID, "UserPc2", "Left", captionSet + ": PC2 to L"));
            kvmUsers.AddChild(SelectLine(urlInitialized, generatorID, "UserPc2", "Right", captionSet + ": PC2 to R"));
            kvmUsers.AddChild(SelectLine(urlInitialized, generatorID, "AuxInput", "Left", captionSet + ": Aux to L"));
            kvmUsers.AddChild(SelectLine(urlInitialized, generatorID, "AuxInput", "Right", captionSet + ": Aux to R"));
            kvmUsers.AddChild(SelectLine(urlInitialized, generatorID, "KeyboardAndMouse", "UserPc1", captionSet + ": Ext KB & M to PC1"));

            return kvmUsers;
        }

        private void SplitVector()
        {
            urlLength = NavigateBuilder("KVM Functions");

            // Re-entering the property here is fine: urlLength is already set, and the lock is
            // re-entrant on the same thread, so SplitVector is not called again.
            KvmFunctionsBranch.AddChild(FreeVector("User 1", AssignerRegularity.Private, 1));
            KvmFunctionsBranch.AddChild(FreeVector("User 2", AssignerRegularity.Private, 2));
            KvmFunctionsBranch.AddChild(FreeVector("User 3", AssignerRegularity.Private, 3));
        }
    }
}
