/*
 * Groups three label displays and one real-valued control under one container, and binds each to a
 * fixed assigner name when loaded into a scope. The constructor creates and registers the
 * children, so they exist before LoadInScope maps them.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
   public class ExtendedLabelViewModel : ContainerViewModel, ILoadsInAssignerScope
   {   
      LabelDisplayViewModel m_LabelName;
      LabelDisplayViewModel m_LabelValue1;
      LabelDisplayViewModel m_LabelValue2;
      RealAssignerControlViewModel m_Glow;

      public RealAssignerControlViewModel Glow
      {
         get { return m_Glow; }
         private set { m_Glow = value; }
      }

      public LabelDisplayViewModel LabelName
      {    
         get { return m_LabelName; }
         private set { m_LabelName = value; }
      }
      
      public LabelDisplayViewModel LabelValue1
      {    
         get { return m_LabelValue1; }
         private set { m_LabelValue1 = value; }
      }
      
      public LabelDisplayViewModel LabelValue2
      {    
         get { return m_LabelValue2; }
         private set { m_LabelValue2 = value; }
      }

      public ExtendedLabelViewModel()
      {
         // Each property is assigned inside the AddChildren call, so the instances registered as
         // children are the same ones later bound by name.
         AddChildren(LabelName = new LabelDisplayViewModel(), LabelValue1 = new LabelDisplayViewModel(), LabelValue2 = new LabelDisplayViewModel(), Glow = new RealAssignerControlViewModel() );
      }

      public void LoadInScope(AssignerScope assignerScope)
      {
         // Names go to the given scope without an added prefix; Glow is bound as
         // "ExtendedLabelBorder", so its assigner name differs from its property name.
         assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
               {LabelName, "ExtendedLabelName"},
               {LabelValue1, "ExtendedLabelValue1"},
               {LabelValue2, "ExtendedLabelValue2"},
               {Glow, "ExtendedLabelBorder"}
            }
         );
      }
   }
}
