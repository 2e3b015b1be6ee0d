using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Keeps one selected SelectionFunction in step with the MasterFaderPath value, as FocusFaderPathBlock does for
    /// FocusFaderPath; the select switch manager assigns its functions to the select switches.
    /// </summary>
    public class MasterFaderPathBlock : Singleton<MasterFaderPathBlock>
    {
        private SelectionFunction _currentMasterFunction;
        private readonly Dictionary<Tuple<AssignerRegularity, int>, SelectionFunction> _functionCache = new Dictionary<Tuple<AssignerRegularity, int>, SelectionFunction>();
        private readonly AutoEventAssignerControl _masterFaderPathControl;

        /// <summary>The path MasterFaderPath shows when nothing is selected.</summary>
        private static readonly RegularityRegularValueEventArgs BlankPath = new RegularityRegularValueEventArgs(AssignerRegularity.Unused, 0);

        public MasterFaderPathBlock()
        {
            _masterFaderPathControl = new AutoEventAssignerControl("MasterFaderPathBlockCtrl", AssignerRegularity.BlockSlave, 0, 0);
            _masterFaderPathControl.DisplayChanged += OnPathChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(_masterFaderPathControl, "MasterFaderPath", AssignerRegularity.Config, 0);
        }

        private void OnPathChanged(object sender, ValueEventArgs e)
        {
            RegularityRegularValueEventArgs path = e as RegularityRegularValueEventArgs;
            if (path == null)
            {
                return;
            }

            if (path.Regularity == BlankPath.Regularity)
            {
                if (_currentMasterFunction != null)
                {
                    _currentMasterFunction.Selected = false;
                    _currentMasterFunction = null;
                }
            }
            else
            {
                SelectionFunction newFunction = GetSelectedFunction(path.Regularity, path.Regular, true);
                if (_currentMasterFunction != newFunction)
                {
                    if (_currentMasterFunction != null)
                    {
                        _currentMasterFunction.Selected = false;
                    }
                    _currentMasterFunction = newFunction;
                }
            }
        }

        private void OnFunctionSelected(SelectionFunction sender, bool selected)
        {
            if (selected)
            {
                if (_currentMasterFunction != sender)
                {
                    if (_currentMasterFunction != null)
                    {
                        _currentMasterFunction.Selected = false;
                    }
                    _currentMasterFunction = sender;
                }

                _masterFaderPathControl.Send(new RegularityRegularValueEventArgs(sender.Regularity, sender.Regular));
            }
            else
            {
                _masterFaderPathControl.Send(BlankPath);
            }
        }

        /// <summary>
        /// One SelectionFunction per regularity and regular pair; repeat lookups return the same instance.
        /// </summary>
        public SelectionFunction GetSelectedFunction(AssignerRegularity regularity, int regular, bool select = false)
        {
            Tuple<AssignerRegularity, int> key = new Tuple<AssignerRegularity, int>(regularity, regular);
            if (!_functionCache.ContainsKey(key))
            {
                var newSelectionFunction = new SelectionFunction("MasterFaderPath()", regular, regularity, 0, select);
                newSelectionFunction.OnSelect += OnFunctionSelected;
                _functionCache.Add(key, newSelectionFunction);
            }

            if (select)
            {
                _functionCache[key].Selected = true;
            }

            return _functionCache[key];
        }
    }
}
