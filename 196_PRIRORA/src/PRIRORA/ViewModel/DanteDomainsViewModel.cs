/*
 * Collects the Dante domain settings into ten child view models that are built and registered as
 * children in the constructor and exposed through read-only properties. LoadInScope binds each one
 * to an assigner control name under a "DanteDomains." scope. Six are display-only string or LED
 * values, and the other four are the domain list, the selected domain, the current domain and the
 * reconnection switch. RequestSetSelectedDomain pushes a chosen name out through the
 * selected-domain control.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    public class DanteDomainsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly ValueDisplayStringViewModel _ddmNameOrIpAddress;
        private readonly ValueDisplayStringViewModel _ddmPort;
        private readonly LedAssignerControlViewModel _domainHandlerState;
        private readonly ValueDisplayStringViewModel _domainHandlerStateDescription;
        private readonly ValueDisplayStringViewModel _userName;
        private readonly ValueDisplayStringViewModel _userPassword;

        private readonly StringListAssignerControlViewModel _availableDomains;
        private readonly StringAssignerControlViewModel _selectedDomain;
        private readonly StringAssignerControlViewModel _currentDomain;
        private readonly LedSwitchAssignerControlViewModel _reconnectionEnable;

        public DanteDomainsViewModel()
        {
            // Each readonly field is assigned inside the array initializer, so creating the
            // controls and registering them as children happen in one step and no field can be
            // left out of the child list.
            AddChildren(new UIFramework.ViewModel[]
            {
                _ddmNameOrIpAddress = new ValueDisplayStringViewModel(),
                _ddmPort = new ValueDisplayStringViewModel(),
                _domainHandlerState = new LedAssignerControlViewModel(),
                _domainHandlerStateDescription = new ValueDisplayStringViewModel(),
                _userName = new ValueDisplayStringViewModel(),
                _userPassword = new ValueDisplayStringViewModel(),
                _availableDomains = new StringListAssignerControlViewModel(),
                _selectedDomain = new StringAssignerControlViewModel(),
                _currentDomain = new StringAssignerControlViewModel(),
                _reconnectionEnable = new LedSwitchAssignerControlViewModel()
            });
        }

        public ValueDisplayStringViewModel DdmNameOrIpAddress => _ddmNameOrIpAddress;
        public ValueDisplayStringViewModel DdmPort => _ddmPort;
        public LedAssignerControlViewModel DomainHandlerState => _domainHandlerState;
        public ValueDisplayStringViewModel DomainHandlerStateDescription => _domainHandlerStateDescription;
        public ValueDisplayStringViewModel UserName => _userName;
        public ValueDisplayStringViewModel UserPassword => _userPassword;

        public StringListAssignerControlViewModel AvailableDomains => _availableDomains;
        public StringAssignerControlViewModel SelectedDomain => _selectedDomain;
        public StringAssignerControlViewModel CurrentDomain => _currentDomain;
        /// <summary>
        /// The field is named _reconnectionEnable, but the property and the assigner control name
        /// both use "AttemptReconnection", so that name must stay in step with the name bound in
        /// LoadInScope.
        /// </summary>
        public LedSwitchAssignerControlViewModel AttemptReconnection => _reconnectionEnable;

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The extended scope is disposed when the block ends, and every key in the dictionary
            // below is resolved within it.
            using (var s = assignerScope.Extend("DanteDomains."))
            {
                // Keys are the view models and values are the control names; a duplicate key would
                // make the collection initializer throw ArgumentException before any control is
                // built.
                s.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {DdmNameOrIpAddress, "DdmNameOrIpAddress"},
                    {DdmPort, "DdmPort"},
                    {DomainHandlerState, "DomainHandlerState"},
                    {DomainHandlerStateDescription, "DomainHandlerStateDescription"},
                    {UserName, "UserName"},
                    {UserPassword, "UserPassword"},
                    {AvailableDomains, "AvailableDomains"},
                    {SelectedDomain, "SelectedDomain"},
                    {CurrentDomain, "CurrentDomain"},
                    {AttemptReconnection, "AttemptReconnection"}
                });
            }
        }

        public void RequestSetSelectedDomain(string domainName)
        {
            // The request goes out through the selected-domain control; no local field is changed
            // here.
            _selectedDomain.Send(domainName);
        }
    }
}
