/*
 * Holds a regularity, a regular number and an index, and derives a display number for the regular
 * from the PathNumMapViewModel singleton's map for that regularity. SetArguments updates all three
 * under a lock. It also moves the map-change subscription from the old regularity's viewer control
 * to the new one and recomputes DisplayNumber. ArgumentsChanged is raised after the lock is
 * released. When the subscribed map changes, the display number is recomputed and ArgumentsChanged
 * fires only if the number actually moved.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;

namespace PRIRORA.ViewModel
{
	public sealed class RegularityDisplayNumberViewModel : UIFramework.ViewModel
	{
		/// <summary>
		/// Serialises SetArguments, ValidateDisplayNumber and the map-change callback, which all
		/// read or recompute the regularity, regular and display number.
		/// </summary>
		private readonly object _lock = new object();

		private AssignerRegularity _regularity;

		private int _regular;

		private int _index;

		private int _displayNumber;

		public RegularityDisplayNumberViewModel()
		{
		}

		/// <summary>
		/// Valid means a regularity other than None has been set through SetArguments.
		/// </summary>
		public bool ArgumentsAreValid
		{
			get
			{
				lock (_lock)
				{
					return Regularity != AssignerRegularity.None;
				}
			}
		}

		public AssignerRegularity Regularity
		{
			get
			{
				return _regularity;
			}
			private set
			{
				if (_regularity == value)
				{
					return;
				}
				_regularity = value;
				OnPropertyChanged("Regularity");
			}
		}

		public int DisplayNumber
		{
			get
			{
				return _displayNumber;
			}
			private set
			{
				if (_displayNumber == value)
				{
					return;
				}
				_displayNumber = value;
				OnPropertyChanged("DisplayNumber");
			}
		}

		public int Index
		{
			get
			{
				return _index;
			}
			private set
			{
				if (_index == value)
				{
					return;
				}
				_index = value;
				OnPropertyChanged("Index");
			}
		}

		/// <summary>
		/// If all three values equal the current ones, nothing is recomputed and no event is
		/// raised. SetRegularity must run before SetRegular, because the display number is looked
		/// up with the current Regularity. The event is raised after the lock is released, so
		/// handlers run without holding _lock.
		/// </summary>
		public void SetArguments(AssignerRegularity regularity, int regular, int index)
		{
			lock (_lock)
			{
				if (Regularity == regularity && _regular == regular && Index == index)
				{
					return;
				}
				SetRegularity(regularity);
				SetRegular(regular);
				Index = index;
			}
			OnArgumentsChanged();
		}

		/// <summary>
		/// A number is accepted when no viewer control exists for the regularity, or when that
		/// control's DisplayToRegular map has it as a key.
		/// </summary>
		public bool ValidateDisplayNumber(int displayNumber)
		{
			lock (_lock)
			{
				var pathNumMapViewerControl = PathNumMapViewModel.Instance.GetMapViewerControl(_regularity);
				return pathNumMapViewerControl == null || pathNumMapViewerControl.DisplayToRegular.ContainsKey(displayNumber);
			}
		}

		public event EventHandler ArgumentsChanged;

		private void OnArgumentsChanged()
		{
			var argumentsChanged = ArgumentsChanged;
			if (argumentsChanged == null)
			{
				return;
			}
			argumentsChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The early return for an unchanged regularity keeps the handler from being added to the
		/// same control twice.
		/// </summary>
		private void SetRegularity(AssignerRegularity regularity)
		{
			if (Regularity == regularity)
			{
				return;
			}
			// Unsubscribes from the previous regularity's map, then subscribes to the map of the
			// new regularity.
			var pathNumMapViewerControl = PathNumMapViewModel.Instance.GetMapViewerControl(Regularity);
			if (pathNumMapViewerControl != null)
			{
				pathNumMapViewerControl.ValueChanged -= OnPathNumMapChanged;
			}
			Regularity = regularity;
			var pathNumMapViewerControl2 = PathNumMapViewModel.Instance.GetMapViewerControl(regularity);
			if (pathNumMapViewerControl2 != null)
			{
				pathNumMapViewerControl2.ValueChanged += OnPathNumMapChanged;
			}
		}

		private void SetRegular(int regular)
		{
			_regular = regular;
			UpdateDisplayNumber();
		}

		private void UpdateDisplayNumber()
		{
			DisplayNumber = GetDisplayNumber(_regular);
		}

		private int GetDisplayNumber(int regular)
		{
			return PathNumMapViewModel.Instance.GetDisplayNumber(Regularity, regular);
		}

		/// <summary>
		/// The display number is compared before and after the recompute, so a map change that
		/// leaves this regular's number alone raises no event.
		/// </summary>
		private void OnPathNumMapChanged(object sender, EventArgs e)
		{
			var flag = false;
			lock (_lock)
			{
				var displayNumber = DisplayNumber;
				UpdateDisplayNumber();
				if (displayNumber != DisplayNumber)
				{
					flag = true;
				}
			}
			if (flag)
			{
				OnArgumentsChanged();
			}
		}
	}
}
