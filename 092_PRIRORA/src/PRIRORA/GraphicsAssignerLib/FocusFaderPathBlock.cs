/*
 * Mirrors the focus fader path into one SelectionFunction per fader, tracking at most one as
 * current. The constructor connects a control to the application "FocusFaderPath" function. Values
 * arriving on that control select the matching cached SelectionFunction and deselect the previous
 * one. Selection changes raised by a SelectionFunction are sent back through the same control.
 * Functions are created lazily and cached by regularity and regular.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class FocusFaderPathBlock : Singleton<FocusFaderPathBlock>
    {
        private SelectionFunction _currentFocusFunction;
        /// <summary>
        /// Entries are only ever added, so each fader keeps a single SelectionFunction for the life
        /// of this object.
        /// </summary>
        private readonly Dictionary<Tuple<AssignerRegularity, int>, SelectionFunction> _functionCache = new Dictionary<Tuple<AssignerRegularity, int>, SelectionFunction>();
        private readonly AutoEventAssignerControl _focusFaderPathControl;
        private static readonly SeverityTraceSource Debug = new SeverityTraceSource("FocusFaderPathBlock");

        public FocusFaderPathBlock()
        {
            _focusFaderPathControl = new AutoEventAssignerControl("FocusFaderPathBlockCtrl", AssignerRegularity.BlockSlave, 0, 0);
            _focusFaderPathControl.DisplayChanged += OnPortValueChanged;
            _focusFaderPathControl.PrepareChanged += OnProjectLoadStateChange;
            AssignerLib.Assigner.TheAssigner.AssignByName(_focusFaderPathControl, "FocusFaderPath", AssignerRegularity.Application, 0, 0, AssignerFunctionLocation.SymetrixLayer1);
        }

        /// <summary>
        /// When a project is saved or shut down, the current selection is stored.
        /// </summary>
        private void OnProjectLoadStateChange(object sender, PrepareEventArgs e)
        {
            if (_currentFocusFunction != null)
            {
                // Resends the current selection so the path function holds it at that point;
                // nothing is sent when no fader is current.
                _focusFaderPathControl.Send(new RegularityRegularValueEventArgs(_currentFocusFunction.Regularity, _currentFocusFunction.Regular));
            }
        }

        private void OnPortValueChanged(object sender, ValueEventArgs e)
        {
            RegularityRegularValueEventArgs reg = e as RegularityRegularValueEventArgs;
            if (reg == null)
            {
                return;
            }

            // NotSpecified means the path was cleared, so the current function is deselected and
            // forgotten.
            if (reg.Regularity == AssignerRegularity.NotSpecified)
            {
                if (_currentFocusFunction != null)
                {
                    _currentFocusFunction.Selected = false;
                    _currentFocusFunction = null;
                }
            }
            else
            {
                // Passing true sets the new function's Selected flag before the previous function
                // is deselected below.
                SelectionFunction newFunction = GetSelectedFunction(reg.Regularity, reg.Regular, true);
                if (_currentFocusFunction != newFunction)
                {
                    if (_currentFocusFunction != null)
                    {
                        _currentFocusFunction.Selected = false;
                    }
                    _currentFocusFunction = newFunction;
                }
            }
        }

        /// <summary>
        /// On a true flag the sender becomes current and its path is sent. On a false flag an empty
        /// path is sent, but the current function is not reset here.
        /// </summary>
        private void OnFunctionSelected(SelectionFunction sender, bool e)
        {
            if (e)
            {
                if (_currentFocusFunction != sender)
                {
                    if (_currentFocusFunction != null)
                    {
                        _currentFocusFunction.Selected = false;
                    }
                    _currentFocusFunction = sender;
                }

                _focusFaderPathControl.Send(new RegularityRegularValueEventArgs(sender.Regularity, sender.Regular));
            }
            else
            {
                _focusFaderPathControl.Send(new RegularityRegularValueEventArgs(AssignerRegularity.NotSpecified, 0));
            }
        }

        public SelectionFunction GetSelectedFunction(AssignerRegularity regularity, int regular, bool select = false)
        {
            Tuple<AssignerRegularity, int> key = new Tuple<AssignerRegularity, int>(regularity, regular);
            if (!_functionCache.ContainsKey(key))
            {
                // The initial selected state comes from the caller. Every cached function shares
                // the same name and differs only by regular and regularity.
                var newSelectionFunction = new SelectionFunction("FocusFaderPath()", regular, regularity, 0, select, persisted: true);
                newSelectionFunction.OnSelect += OnFunctionSelected;
                _functionCache.Add(key, newSelectionFunction);
            }

            // Selected is set on cached entries as well as new ones, so a request with select set
            // to true always leaves the function selected.
            if (select)
            {
                _functionCache[key].Selected = true;
            }

            return _functionCache[key];
        }
    }
}
