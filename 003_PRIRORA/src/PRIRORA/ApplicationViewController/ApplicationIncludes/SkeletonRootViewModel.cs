using System;
using PRIRORA.ApplicationViewController.Data;
using PRIRORA.UIFramework;
using PRIRORA.MainMenuButton.Data;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ApplicationViewController.ApplicationIncludes
{
    /// <summary>
    /// An abstract root view model.  
    /// </summary>
    public abstract class SkeletonRootViewModel : ContainerViewModel
    {
       private readonly ScreenViewMenuRootItem applicationName;
       private readonly MainMenuButtonViewModel mainMenuButton;
       private readonly ApplicationViewDisplayViewModel applicationViewDisplay;
       private readonly ApplicationViewVisibilityViewModel applicationViewVisibility;
       private EventHandler<FrontPanel.Shared.ApplicationViewController.ApplicationViewSelectionEventArgs> applicationViewSelectionEvent;
       private readonly long applicationId;

       /// <summary>
        /// Constructor that requires the PRIRORA.NetworkTypes.ScreenViewMenuRootItem of this 
        /// application.
        /// </summary>
       /// <param name="applicationName">ScreenViewMenuRootItem of this application</param>
       protected SkeletonRootViewModel(ScreenViewMenuRootItem applicationName)
       {
           this.applicationName = applicationName;
           // The ID is the enum's integer value followed by the current tick count as decimal
           // digits. For example, value 3 with ticks 636000000000000000 gives 3636000000000000000.
           // Ticks alone run to 18 digits, so any prefix that makes 20 or more digits, or pushes
           // the number past long.MaxValue, does not fit in a long; such IDs instead combine the
           // enum's integer value, shifted into the high bits, with the tick count.
           var ticks = DateTime.Now.Ticks;
           long id;
           this.applicationId = long.TryParse(string.Format("{0}{1}", (int)applicationName, ticks), out id)
               ? id
               : unchecked(((long)(int)applicationName << 56) ^ ticks);
               
            // Main menu button
            this.mainMenuButton = new MainMenuButtonViewModel(this.ApplicationId, this.ApplicationName);

            // List of all this application's ApplicationViews
            this.applicationViewDisplay = new ApplicationViewDisplayViewModel(this.ApplicationId);

            // Screen visibility for each application view
            this.applicationViewVisibility = new ApplicationViewVisibilityViewModel(this.ApplicationId);

            // Store VMs in array and call AddChildren so we don't need virtual methods
            //  corresponding to VM interface methods.

            ViewModel[] vms = new ViewModel[3];
            vms[0] = mainMenuButton;
            vms[1] = applicationViewDisplay;
            vms[2] = applicationViewVisibility;

            // The children are registered before the event hookups below. The handlers read the
            // child view models through their properties, which are only valid once the fields
            // above are set.
            AddChildren(vms);

            // Each change to the view list rebuilds the menu's sub items. Without this the button
            // would show views that are gone or miss new ones.
            this.ApplicationViewDisplay.ApplicationViewListChanged += this.OnApplicationViewListChanged;
            // Selections made on the button are relayed through ApplicationViewSelectionChanged.
            // Without this, subscribers to this class would never hear of them.
            this.MainMenuButton.ApplicationViewSelectionChanged += this.OnApplicationViewSelectionChanged;
        }

        /// <summary>
        /// The composite publically accessible member variable of this application.
        /// </summary>
        public ScreenViewMenuRootItem ApplicationName
        {
            get { return this.applicationName; }
        }

        /// <summary>
        /// The main menu button VM owned by this application.
        /// </summary>
        public MainMenuButtonViewModel MainMenuButton
       {
          get { return this.mainMenuButton;  }
       }

        /// <summary>
        /// The ApplicationViewDisplay VM owned by this application.
        /// This VM contains a list of this application's views.
        /// </summary>
        public ApplicationViewDisplayViewModel ApplicationViewDisplay
       {
          get { return this.applicationViewDisplay;  }
       }

        /// <summary>
        /// The ApplicationViewVisibility VM owned by this application.
        /// </summary>
        public ApplicationViewVisibilityViewModel ApplicationViewVisibility
       {
          get { return this.applicationViewVisibility; }
       }

        /// <summary>
       /// An event raised by our MainMenu button, this event is for telling an application
       /// that one of its child windows has its IsVisible property toggled. A child window's
       /// IsVisible property controls whether or not it is currently displayed on the screen
       /// (this event does not control a window's visibility of the screen on which it is displayed).
       /// </summary>
       public event EventHandler<FrontPanel.Shared.ApplicationViewController.ApplicationViewSelectionEventArgs> ApplicationViewSelectionChanged
       {
           add
           {
                var tempHandler = this.applicationViewSelectionEvent;
                EventHandler<FrontPanel.Shared.ApplicationViewController.ApplicationViewSelectionEventArgs> oldHandler;
                do
                {
                    oldHandler = tempHandler;
                    var newHandler = (EventHandler<FrontPanel.Shared.ApplicationViewController.ApplicationViewSelectionEventArgs>)Delegate.Combine(oldHandler, value);
                    // Lock-free subscribe: the combined delegate is stored only if the field still
                    // holds the delegate it was built from. Otherwise the loop rebuilds it from
                    // the value another thread stored and tries again.
                    tempHandler = System.Threading.Interlocked.CompareExchange(
                        ref this.applicationViewSelectionEvent, newHandler, oldHandler);
                }
                while (tempHandler != oldHandler);
           }
           remove
           {
               var tempHandler = this.applicationViewSelectionEvent;
               EventHandler<FrontPanel.Shared.ApplicationViewController.ApplicationViewSelectionEventArgs> oldHandler;
               do
               {
                   oldHandler = tempHandler;
                   // Delegate.Remove returns null when the last handler is removed. That leaves
                   // the field null, which the raise site checks for.
                   var newHandler= (EventHandler<FrontPanel.Shared.ApplicationViewController.ApplicationViewSelectionEventArgs>)Delegate.Remove(oldHandler, value);
                   tempHandler = System.Threading.Interlocked.CompareExchange(
                       ref this.applicationViewSelectionEvent, newHandler, oldHandler);
               }
               while (tempHandler != oldHandler);
           }
       }

       /// <summary>
       /// The unique ID of this application.
       /// </summary>
       public long ApplicationId
       {
           get { return this.applicationId; }
       }

        /// <summary>
       /// Loads the view model hierarchy and builds the assigner controls used to transfer
       /// information between the system and this application's view display and view visibility
       /// view models.
       /// </summary>
       public override void Load()
       {
           // The base load runs first so the child hierarchy is loaded before the assigner
           // controls are built on top of it.
           base.Load();

           // Create an assigner control for the ApplicationView model which houses
           //  this application's ApplicationView's.
           this.ApplicationViewDisplay.BuildAssignerControl(new AssignerScope{Regularity = AssignerRegularity.SystemIrregular},
                                                            "ApplicationViewDisplayControl");

           // Both controls use the SystemIrregular scope. The name strings are the keys the
           // controls are built under, so both must be changed together with whatever looks them
           // up.
           this.ApplicationViewVisibility.BuildAssignerControl(new AssignerScope { Regularity = AssignerRegularity.SystemIrregular },
                                                            "ApplicationViewVisibilityControl");
       }

       /// <summary>
       /// Informs the menu item, main menu button, and the view model that contains the list of this
       /// application's window views that this application view's visibility has changed.
       /// </summary>
       /// <param name="screenId">The id of the screen that should be visible/hidden</param>
       /// <param name="visibility">boolean representing the new visibility of this application
       /// on the provided screen.</param>
       public void UpdateApplicationVisibility(ScreenID screenId, Boolean visibility)
       {
           // The per-screen visibility record is updated before the menu item, so both reflect the
           // same visibility once this returns.
           this.ApplicationViewVisibility.UpdateApplicationVisibility(this.ApplicationName, screenId,
                                                                  visibility);
           // Only the boolean reaches the menu button. The screen id is recorded only in the
           // visibility view model.
           this.MainMenuButton.UpdateMenuItemVisibility(visibility);
       }

       /// <summary>
       /// An event raised by our ApplicationViewDisplay (containing a list of all of this application's views).
       /// Since the main menu button contains a list of sub menu items each corresponding to a window,
       /// when our list of views changes the main menu button's items are updated from the new list.
       /// </summary>
       /// <param name="sender">Not used</param>
       /// <param name="e">Not used</param>
       private void OnApplicationViewListChanged(Object sender, EventArgs e)
       {
            // The whole current list is passed each time, not just the change, so the menu items
            // always follow the display's list in full.
            this.MainMenuButton.UpdateMenuItems(this.ApplicationViewDisplay.ApplicationViewList);
       }

       /// <summary>
       /// An event raised by our MainMenu button, this function handles this event
       /// by relaying it to the application itself by passing along
       /// the application view selected and its visiblity.
       /// </summary>
       /// <param name="sender">The sender of the event.</param>
       /// <param name="e">EventArgs of the event.</param>
       private void OnApplicationViewSelectionChanged(Object sender, FrontPanel.Shared.ApplicationViewController.ApplicationViewSelectionEventArgs e)
       {
           // Reading the field once through ?. means a handler removed on another thread after the
           // check cannot cause a null dereference. The sender is this root view model, not the
           // main menu button, so subscribers never see the button.
           this.applicationViewSelectionEvent?.Invoke(this, e);
       }
    }
}
