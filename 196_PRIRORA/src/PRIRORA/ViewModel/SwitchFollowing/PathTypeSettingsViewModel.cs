/*
 * Builds switch-following settings. Each path type gets a set of following states that pairs every
 * switch function name with every name, itself included. FollowingSetupViewModel creates one
 * PathTypeSettingsViewModel per path specifier and fills each with the same pairs.
 * ConnectToAssignerFunctions then visits every state under every regularity of its path type, and
 * assigns each control generated there to the function with the same identity. States must be
 * added before connecting, because only states present at that moment get wired.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using static PRIRORA.AssignerLib.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.SwitchFollowing
{
  public class PathTypeSettingsViewModel : UIFramework.ViewModel
  {
    private readonly PathsSpecifier m_pathsSpecifier;
    private readonly ObservableCollection<FollowingStateViewModel> m_followingStates = new ObservableCollection<FollowingStateViewModel>();
    private ReadOnlyObservableCollection<FollowingStateViewModel> m_followingStatesReadOnly;

    public PathTypeSettingsViewModel(PathsSpecifier pathsSpecifier)
    {
      m_pathsSpecifier = pathsSpecifier;

      FollowingStates = new ReadOnlyObservableCollection<FollowingStateViewModel>(m_followingStates);
    }

    public ReadOnlyObservableCollection<FollowingStateViewModel> FollowingStates
    {
      get
      {
        return m_followingStatesReadOnly;
      }
      private set
      {
        m_followingStatesReadOnly = value;
      }
    }

    public PathsSpecifier PathsSpecifier
    {
      get
      {
        return m_pathsSpecifier;
      }
    }

    /// <summary>
    /// Called by FollowingSetupViewModel's constructor; each call adds one state.
    /// </summary>
    internal void AddState(string funcName, string value)
    {
      m_followingStates.Add(new FollowingStateViewModel(funcName, value));
    }

    /// <summary>
    /// Runs once for each state and regularity. isPrimary is true only for the path type's primary
    /// regularity. A null ControlId means no control was produced for that combination, so nothing
    /// is assigned.
    /// </summary>
    internal void ConnectToAssignerFunctions(AssignerScope scope, AssignerFunctionLocation functionsLocation)
    {
      foreach (FollowingStateViewModel followingStateViewModel in m_followingStates)
      {
        foreach (AssignerRegularity regularity in PathsSpecifier.Regularities)
        {
          bool isPrimary = regularity == PathsSpecifier.PrimaryRegularity;
          ControlId controlId = followingStateViewModel.GenerateStoreAndDeleteImage(regularity, scope, isPrimary);
          if (controlId != null)
          {
            ConfigureControl(controlId, functionsLocation);
          }
        }
      }
    }

    private static void ConfigureControl(ControlId controlId, AssignerFunctionLocation functionsLocation)
    {
      // The FunctionId copies the control's name, regularity, regular and index. This pairs each
      // control with the function of the same identity.
      TheAssigner.AssignById(controlId, AssignerControlLocation.Here, new FunctionId(controlId.Name, controlId.Regularity, controlId.Regular, controlId.Index), functionsLocation);
    }

    /// <summary>
    /// Disposes every state and clears the property, so a second call skips the loop. base.Dispose
    /// sits in finally so it still runs if a state's Dispose throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          var followingStates = FollowingStates;
          if (followingStates != null)
          {
            foreach (FollowingStateViewModel followingState in followingStates)
            {
              followingState.Dispose();
            }
            FollowingStates = null;
          }
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }
  }

  public sealed class FollowingSetupViewModel : UIFramework.ViewModel
  {
    private BindingList<PathTypeSettingsViewModel> m_pathSpecContainers;

    /// <summary>
    /// With n function names, each path type gets n×n states. For example, ["A","B"] gives (A,A),
    /// (A,B), (B,A) and (B,B).
    /// </summary>
    public FollowingSetupViewModel(string[] switchFunctionNames, params PathsSpecifier[] pathTypes)
    {
      AssignerRegularity[] assignerRegularities = pathTypes.SelectMany(pathSpec => pathSpec.Regularities).ToArray();
      PathTypesSettings = new BindingList<PathTypeSettingsViewModel>(pathTypes.Select(pathSpec => new PathTypeSettingsViewModel(pathSpec)).ToArray());
      for (int i = 0; i < switchFunctionNames.Length; i++)
      {
        string funcName = switchFunctionNames[i];
        for (int j = 0; j < switchFunctionNames.Length; j++)
        {
          string value = switchFunctionNames[j];

          // Every path type gets its own FollowingStateViewModel instances for each pair, not
          // shared ones.
          foreach (PathTypeSettingsViewModel testControlScopeVM in PathTypesSettings)
          {
            testControlScopeVM.AddState(funcName, value);
          }
        }
      }
    }

    public BindingList<PathTypeSettingsViewModel> PathTypesSettings
    {
      get
      {
        return m_pathSpecContainers;
      }
      private set
      {
        m_pathSpecContainers = value;
      }
    }

    /// <summary>
    /// Forwards the same scope and function location to each path type in list order.
    /// </summary>
    public void ConnectToAssignerFunctions(AssignerScope scope, AssignerFunctionLocation functionsLocation)
    {
      foreach (PathTypeSettingsViewModel pathTypeSettingsViewModel in PathTypesSettings)
      {
        pathTypeSettingsViewModel.ConnectToAssignerFunctions(scope, functionsLocation);
      }
    }
  }
}
