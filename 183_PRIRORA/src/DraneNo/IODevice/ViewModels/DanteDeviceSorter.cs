/*
 * Orders Dante device view models by a chosen key and remembers that choice per controller in user
 * settings. The constructor fixes the allowed keys, then LoadSortingParameters sets Alphanumeric
 * ascending and overrides both with any stored values. ApplySorting is the user entry point: it
 * changes the key or flips the direction, notifies listeners and writes the result back.
 * GetSortedNodes reads the current key to order whatever collection it is given, and the settings
 * object is one static instance keyed by controller name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Sorter;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public class DanteDeviceSorter : BaseSorter<DanteDeviceSortParameter>, IDanteDeviceSorter, IGenericSorter<DanteDeviceSortParameter>
    {
		public DanteDeviceSortParameter SortParam
		{
			get
			{

				return CurrentSortParam;
			}
			protected set
			{

				// PropertyChanged is raised only on a real change, so reassigning the same key
				// stays silent.
				if (CurrentSortParam != value)
				{
					CurrentSortParam = value;
				    OnPropertyChanged("SortParam");
				}
			}
		}

        public string ValueName
        {
            get
            {
                return CurrentSortParam.ToDescription();
            }
        }

        public void ApplySorting(DanteDeviceSortParameter param)
        {
            // Choosing the current key again toggles direction; a new key replaces it and resets
            // to ascending, e.g. Alphanumeric then IpAddress gives IpAddress ascending.
            if (param == CurrentSortParam)
            {
                InvertSortOrder();
            }
            else
            {
                SortParam = param;
                SortOrder = SortOrder.Ascending;
            }

            OnPropertyChanged("IsReverseSort");
            CallFilterParametersChanged();

            StoreSortingParameters();
        }

        public IEnumerable<DanteDeviceViewModel> GetSortedNodes(IEnumerable<DanteDeviceViewModel> devices)
        {
            IEnumerable<DanteDeviceViewModel> result = devices;
            // Null or empty input comes back unchanged, as does any input when the key is None or
            // matches no case. Each case orders ascending and copies to a list; SortOrder is not
            // read here.
            if (devices != null && devices.Any())
            {
                switch (SortParam)
                {
                    case DanteDeviceSortParameter.Alphanumeric:
                        result =
                            devices.OrderBy(captionSet => captionSet.Name.InputText, NaturalSortComparer).ToList();
                        break;
                    case DanteDeviceSortParameter.DeviceType:
                        result =
                            devices.OrderBy(captionSet => captionSet.DeviceType, NaturalSortComparer).ToList();
                        break;
                    case DanteDeviceSortParameter.Discovered:
                        // Index is zero-padded to two digits before comparison, e.g. 7 becomes
                        // "07" and 12 stays "12".
                        result =
                            devices.OrderBy(captionSet => captionSet.Index.ToString("D2"), NaturalSortComparer).ToList();
                        break;
                    case DanteDeviceSortParameter.IpAddress:
                        // The key is the first display address, or an empty string when the list
                        // is null or has no entries.
                        result =
                            devices.OrderBy(captionSet => captionSet.IpAddresses.StringListDisplayList == null ? string.Empty : captionSet.IpAddresses.StringListDisplayList.DefaultIfEmpty(string.Empty).First(), NaturalSortComparer).ToList();
                        break;
                }
            }

            return result;
        }

        public DanteDeviceSorter()
        {
            AllowedSortParameters = new[] { DanteDeviceSortParameter.Alphanumeric, DanteDeviceSortParameter.Discovered, DanteDeviceSortParameter.DeviceType, DanteDeviceSortParameter.IpAddress, DanteDeviceSortParameter.None };
            ValidValueNames = new List<string>(AllowedSortParameters.Select(captionSet => captionSet.ToDescription()));

            // Loading comes before the notification so listeners see the stored key and direction,
            // not the defaults.
            LoadSortingParameters();
            CallFilterParametersChanged();
        }

        private void LoadSortingParameters()
        {
            //Default parameters
            SortParam = DanteDeviceSortParameter.Alphanumeric;
            SortOrder = SortOrder.Ascending;

            if (_storeSorting)
            {
                int sortParam;
                // Stored integers are cast to the enums without range checks; a key matching no
                // case leaves GetSortedNodes output in input order.
                if (_settings.SortParametersCfg.TryGetValue(_controllerName, out sortParam))
                {
                    SortParam = (DanteDeviceSortParameter)sortParam;
                }

                int sortOrderCfg;
                if (_settings.SortOrdersCfg.TryGetValue(_controllerName, out sortOrderCfg))
                {
                    SortOrder = (SortOrder) sortOrderCfg;
                }
            }
        }

        private void StoreSortingParameters()
        {
            try
            {
                ThreadManager.AddAndSetDebugName($"DanteDeviceSorter.StoreSortingParameters");

                _settings.SetSortingUserProperty((SortingUserSettingProperty)DanteControllerSortingUserSettingProperty.DanteSortParameterCfg, _controllerName, (int)SortParam);
                _settings.SetSortingUserProperty((SortingUserSettingProperty)DanteControllerSortingUserSettingProperty.SortOrderCfg, _controllerName, (int)SortOrder);
                _settings.WriteDanteDeviceUserSettingsToConfigurationFile();
            }
            catch (Exception ex)
            {
                s_traceSource.TraceEvent(TraceEventType.Error, 0, $"Failed to store collection sorting parameters {ex}");
                // Failures are logged and swallowed unless the process is set to terminate on
                // unhandled exceptions, in which case they are rethrown.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("DanteDeviceSorter");
        private readonly bool _storeSorting = true;
        private readonly string _controllerName = "DanteController";
        private static readonly DanteUserSettingsUtils _settings = DanteUserSettingsUtils.Instance;
    }
}
