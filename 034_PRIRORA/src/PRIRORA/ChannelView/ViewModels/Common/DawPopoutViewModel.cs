/*
 * Builds the view model for a DAW popout panel made of forty-two LedSwitchAssignerControlViewModel
 * properties, tied to one DAW number given to the constructor. The constructor records that
 * number, fills a list of property-access expressions with one entry per switch, and hands that
 * list to a helper whose result becomes the container's children. Later, LoadInScope opens an
 * extended assigner scope and stamps it with the DAW regularity, the DAW number as the regular,
 * and a name prefix. It then passes the same list, turned into a dictionary by another helper, to
 * that scope to build the assigner controls. The expression list is the one piece of state both
 * paths share, so it must be filled before either of them reads it.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PRIRORA.ChannelView.ViewModels.Common {
    /// <summary>
    /// Each instance serves the single DAW number fixed at construction, so a panel for another
    /// workstation needs its own instance.
    /// </summary>
    public class DawPopoutViewModel : ContainerViewModel, ILoadsInAssignerScope {
        /// <summary>
        /// Every switch on this panel registers under the DAW regularity, whose regulars are the
        /// workstation numbers.
        /// </summary>
        private const AssignerRegularity Regularity = AssignerRegularity.Daw;
        /// <summary>
        /// Assigned to the extended scope in LoadInScope together with the regularity and regular,
        /// so every switch built in that call shares this prefix.
        /// </summary>
        private const string NamePrefix = "Daw.";
        /// <summary>
        /// Readonly and set only in the constructor, so the regular this panel registers under
        /// cannot change after construction.
        /// </summary>
        private readonly int _dawNum;

        /// <summary>
        /// Backing fields for the switch properties below. No statement in this class writes these
        /// fields or calls the private setters, and they start null.
        /// </summary>
        private LedSwitchAssignerControlViewModel _pan;
        private LedSwitchAssignerControlViewModel _sendA;
        private LedSwitchAssignerControlViewModel _sendB;
        private LedSwitchAssignerControlViewModel _sendC;
        private LedSwitchAssignerControlViewModel _sendD;
        private LedSwitchAssignerControlViewModel _sendE;
        private LedSwitchAssignerControlViewModel _mute;
        private LedSwitchAssignerControlViewModel _autoOff;
        private LedSwitchAssignerControlViewModel _autoRead;
        private LedSwitchAssignerControlViewModel _autoWrite;
        private LedSwitchAssignerControlViewModel _autoLatch;
        private LedSwitchAssignerControlViewModel _autoTouch;
        private LedSwitchAssignerControlViewModel _autoTrim;
        private LedSwitchAssignerControlViewModel _queryAuto;
        private LedSwitchAssignerControlViewModel _queryRec;
        private LedSwitchAssignerControlViewModel _play;
        private LedSwitchAssignerControlViewModel _stop;
        private LedSwitchAssignerControlViewModel _rec;
        private LedSwitchAssignerControlViewModel _rw;
        private LedSwitchAssignerControlViewModel _fw;
        private LedSwitchAssignerControlViewModel _rtz;
        private LedSwitchAssignerControlViewModel _loop;
        private LedSwitchAssignerControlViewModel _edShift;
        private LedSwitchAssignerControlViewModel _edOption;
        private LedSwitchAssignerControlViewModel _edAlt;
        private LedSwitchAssignerControlViewModel _edControl;
        private LedSwitchAssignerControlViewModel _edUndo;
        private LedSwitchAssignerControlViewModel _chanDown;
        private LedSwitchAssignerControlViewModel _chanUp;
        private LedSwitchAssignerControlViewModel _bankDown;
        private LedSwitchAssignerControlViewModel _bankUp;
        private LedSwitchAssignerControlViewModel _flip;
        private LedSwitchAssignerControlViewModel _autoSuspend;
        private LedSwitchAssignerControlViewModel _default;
        private LedSwitchAssignerControlViewModel _groupSuspend;
        private LedSwitchAssignerControlViewModel _allRecord;
        private LedSwitchAssignerControlViewModel _toStart;
        private LedSwitchAssignerControlViewModel _toEnd;
        private LedSwitchAssignerControlViewModel _fill;
        private LedSwitchAssignerControlViewModel _prev;
        private LedSwitchAssignerControlViewModel _next;
        private LedSwitchAssignerControlViewModel _gotoMarker1;

        /// <summary>
        /// Order matters here: PublishToolboxAndDeleteImage must fill _toolbox before the next line
        /// reads it, or BuildListOfNewInstances would be handed a null field instead of the list.
        /// </summary>
        public DawPopoutViewModel(int dawNum) {
            _dawNum = dawNum;
            PublishToolboxAndDeleteImage();
            // The helper receives expressions rather than property values. At this point every
            // lambda would evaluate to null, because the backing fields are still unset.
            AddChildren(VmHelpers.BuildListOfNewInstances(_toolbox));
        }
        /// <summary>
        /// Read-only view of _dawNum; LoadInScope reads the number through this property to set the
        /// scope's regular.
        /// </summary>
        public int DawNum { get { return _dawNum; } } 

        #region UI VM Creation
        /// <summary>
        /// Each switch has a field, a property with a private setter, and exactly one entry in
        /// _toolbox. A new switch needs all three, because the helpers only receive the toolbox
        /// entries.
        /// </summary>
        public LedSwitchAssignerControlViewModel Pan { get { return _pan;} private set { _pan = value;} }
        public LedSwitchAssignerControlViewModel SendA { get { return _sendA;} private set { _sendA = value;} }
        public LedSwitchAssignerControlViewModel SendB { get { return _sendB;} private set { _sendB = value;} }
        public LedSwitchAssignerControlViewModel SendC { get { return _sendC;} private set { _sendC = value;} }
        public LedSwitchAssignerControlViewModel SendD { get { return _sendD;} private set { _sendD = value;} }
        public LedSwitchAssignerControlViewModel SendE { get { return _sendE;} private set { _sendE = value;} }
        public LedSwitchAssignerControlViewModel Mute { get { return _mute;} private set { _mute = value;} }
        public LedSwitchAssignerControlViewModel AutoOff { get { return _autoOff;} private set { _autoOff = value;} }
        public LedSwitchAssignerControlViewModel AutoRead { get { return _autoRead;} private set { _autoRead = value;} }
        public LedSwitchAssignerControlViewModel AutoWrite { get { return _autoWrite;} private set { _autoWrite = value;} }
        public LedSwitchAssignerControlViewModel AutoLatch { get { return _autoLatch;} private set { _autoLatch = value;} }
        public LedSwitchAssignerControlViewModel AutoTouch { get { return _autoTouch;} private set { _autoTouch = value;} }
        public LedSwitchAssignerControlViewModel AutoTrim { get { return _autoTrim;} private set { _autoTrim = value;} }
        public LedSwitchAssignerControlViewModel QueryAuto { get { return _queryAuto; } private set { _queryAuto = value; } }
        public LedSwitchAssignerControlViewModel QueryRec { get { return _queryRec; } private set { _queryRec = value; } }
        public LedSwitchAssignerControlViewModel Play { get { return _play;} private set { _play = value;} }
        public LedSwitchAssignerControlViewModel Stop { get { return _stop;} private set { _stop = value;} }
        public LedSwitchAssignerControlViewModel Rec { get { return _rec;} private set { _rec = value;} }
        public LedSwitchAssignerControlViewModel Rw { get { return _rw;} private set { _rw = value;} }
        public LedSwitchAssignerControlViewModel Fw { get { return _fw;} private set { _fw = value;} }
        public LedSwitchAssignerControlViewModel Rtz { get { return _rtz;} private set { _rtz = value;} }
        public LedSwitchAssignerControlViewModel Loop { get { return _loop;} private set { _loop = value;} }
        public LedSwitchAssignerControlViewModel EdShift { get { return _edShift; } private set { _edShift = value; } }
        public LedSwitchAssignerControlViewModel EdOption { get { return _edOption; } private set { _edOption = value; } }
        public LedSwitchAssignerControlViewModel EdAlt { get { return _edAlt; } private set { _edAlt = value; } }
        public LedSwitchAssignerControlViewModel EdControl { get { return _edControl; } private set { _edControl = value; } }
        public LedSwitchAssignerControlViewModel EdUndo { get { return _edUndo; } private set { _edUndo = value; } }
        public LedSwitchAssignerControlViewModel ChanDown { get { return _chanDown;} private set { _chanDown = value;} }
        public LedSwitchAssignerControlViewModel ChanUp { get { return _chanUp;} private set { _chanUp = value;} }
        public LedSwitchAssignerControlViewModel BankDown { get { return _bankDown;} private set { _bankDown = value;} }
        public LedSwitchAssignerControlViewModel BankUp { get { return _bankUp;} private set { _bankUp = value;} }
        public LedSwitchAssignerControlViewModel Flip { get { return _flip;} private set { _flip = value;} }
        public LedSwitchAssignerControlViewModel AutoSuspend { get { return _autoSuspend; } private set { _autoSuspend = value; } }
        public LedSwitchAssignerControlViewModel Default { get { return _default; } private set { _default = value; } }
        public LedSwitchAssignerControlViewModel GroupSuspend { get { return _groupSuspend; } private set { _groupSuspend = value; } }
        public LedSwitchAssignerControlViewModel AllRecord { get { return _allRecord; } private set { _allRecord = value; } }
        public LedSwitchAssignerControlViewModel ToStart { get { return _toStart;} private set { _toStart = value;} }
        public LedSwitchAssignerControlViewModel ToEnd {get { return _toEnd;} private set { _toEnd = value;} }
        public LedSwitchAssignerControlViewModel Fill { get { return _fill; } private set { _fill = value; } }
        public LedSwitchAssignerControlViewModel Prev { get { return _prev;} private set { _prev = value;} }
        public LedSwitchAssignerControlViewModel Next { get { return _next;} private set { _next = value;} }
        public LedSwitchAssignerControlViewModel GotoMarker1 { get { return _gotoMarker1; } private set { _gotoMarker1 = value; } }

        /// <summary>
        /// Written only by PublishToolboxAndDeleteImage and read by both the constructor and
        /// LoadInScope. Reassigning it between those calls would let the children and the assigner
        /// controls come from different lists.
        /// </summary>
        private List<Expression<Func<IBuildsAssignerControl>>> _toolbox;
        /// <summary>
        /// Creates one parameterless lambda per switch property, in declaration order from Pan to
        /// GotoMarker1. Because the list holds
        /// Expression&lt;Func&lt;IBuildsAssignerControl&gt;&gt;, each lambda is kept as a tree that
        /// names the property it reads, not just a delegate. Each entry compiles only because
        /// LedSwitchAssignerControlViewModel converts to IBuildsAssignerControl.
        /// </summary>
        private void PublishToolboxAndDeleteImage() {
            _toolbox =
                new List<Expression<Func<IBuildsAssignerControl>>> {
                    () => Pan,
                    () => SendA,
                    () => SendB,
                    () => SendC,
                    () => SendD,
                    () => SendE,
                    () => Mute,
                    () => AutoOff,
                    () => AutoRead,
                    () => AutoWrite,
                    () => AutoLatch,
                    () => AutoTouch,
                    () => AutoTrim,
                    () => QueryAuto,
                    () => QueryRec,
                    () => Play,
                    () => Stop,
                    () => Rec,
                    () => Rw,
                    () => Fw,
                    () => Rtz,
                    () => Loop,
                    () => EdShift,
                    () => EdOption,
                    () => EdAlt,
                    () => EdControl,
                    () => EdUndo,
                    () => ChanDown,
                    () => ChanUp,
                    () => BankDown,
                    () => BankUp,
                    () => Flip,
                    () => AutoSuspend,
                    () => Default,
                    () => GroupSuspend,
                    () => AllRecord,
                    () => ToStart,
                    () => ToEnd,
                    () => Fill,
                    () => Prev,
                    () => Next,
                    () => GotoMarker1
                };
        }
        #endregion

        /// <summary>
        /// Registers this panel's switches in a child of the given scope. It can run any time after
        /// construction, since _toolbox is filled in the constructor.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope) {
            // Extend with an empty string creates the child scope, and the using block disposes it
            // as soon as BuildAssignerControls returns.
            using (var dawScope = assignerScope.Extend("")) {
                // All three settings are assigned before BuildAssignerControls, so the build runs
                // with them in place. For DawNum 3, the scope carries regularity Daw, regular 3
                // and prefix "Daw.".
                dawScope.Regularity = Regularity;
                dawScope.Regular = DawNum;
                dawScope.NamePrefix = NamePrefix;

                // The same toolbox list used for the children is converted to a dictionary, with
                // an empty string as the helper's second argument, and the scope builds the
                // controls from it.
                dawScope.BuildAssignerControls(VmHelpers.BuildVMsAndControlsDictionary(_toolbox, ""));
            }
        }
    }
}
