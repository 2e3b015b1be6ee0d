/*
 * Holds three LED switch controls named In, AllocateDsp and Reset for an allocated-process
 * section. The constructor creates them and registers them as children. LoadInScope later binds
 * each control to a name in the assigner scope it is given, so it relies on the constructor having
 * filled the properties first.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class AllocatedProcessViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        //------------------------------------------------------------
        //	Construction/Destruction

        public AllocatedProcessViewModel()
        {
            // Assigning inside the argument list makes the instances registered as children the
            // same ones the properties expose and LoadInScope binds.
            AddChildren(
                In				= new LedSwitchAssignerControlViewModel(),
                AllocateDsp		= new LedSwitchAssignerControlViewModel(),
                Reset			= new LedSwitchAssignerControlViewModel()
            );
        }


        //------------------------------------------------------------
        //	Properties

        public LedSwitchAssignerControlViewModel In {
            get;
            private set;
        }


        public LedSwitchAssignerControlViewModel AllocateDsp {
            get;
            private set;
        }


        public LedSwitchAssignerControlViewModel Reset {
            get;
            private set;
        }


        //------------------------------------------------------------
        //	Methods

        public void LoadInScope( AssignerScope assignerScope )
        {
            // Each control is keyed by its own instance, so the three keys are distinct. The names
            // go in unchanged, with no Extend call as the meter view models use.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    { In,			"In" },
                    { AllocateDsp,	"AllocateDsp" },
                    { Reset,			"Reset" }
                }
            );
        }
    }
}
