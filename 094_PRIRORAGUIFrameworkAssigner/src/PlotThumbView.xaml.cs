/*
 * Extends a PlotThumb so that pressing or releasing it, by left mouse button or by touch, sends
 * touch-on or touch-off to assigner view models. Targets come from two bindable properties, a
 * collection and a single view model. They are merged anew at each event, so a release reaches
 * whatever is bound at release time. The selection and primary view-model properties are plain
 * dependency properties without callbacks.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls.PlotManipulation;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for PlotThumbView.xaml
    /// </summary>
    public partial class PlotThumbView : PlotThumb
    {
        public PlotThumbView()
        {
            InitializeComponent();
        }

        #region Dependency properties

        public static readonly DependencyProperty SelectViewModelProperty = DependencyProperty.Register(
            nameof(SelectViewModel), typeof(LedSwitchAssignerControlViewModel), typeof(PlotThumbView), new PropertyMetadata(default(LedSwitchAssignerControlViewModel)));

        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get => (LedSwitchAssignerControlViewModel) GetValue(SelectViewModelProperty);
            set => SetValue(SelectViewModelProperty, value);
        }

        public static readonly DependencyProperty PrimaryViewModelProperty = DependencyProperty.Register(
            nameof(PrimaryViewModel), typeof(AssignerControlViewModel), typeof(PlotThumbView), new PropertyMetadata(default(AssignerControlViewModel)));

        public AssignerControlViewModel PrimaryViewModel
        {
            get => (AssignerControlViewModel) GetValue(PrimaryViewModelProperty);
            set => SetValue(PrimaryViewModelProperty, value);
        }

        /// <summary>
        /// View models that all receive the press and release; may be null, in which case only the
        /// single view model is used.
        /// </summary>
        public static readonly DependencyProperty ViewModelsForTouchProperty = DependencyProperty.Register(
            nameof(ViewModelsForTouch), typeof(IReadOnlyCollection<AssignerControlViewModel>), typeof(PlotThumbView), new PropertyMetadata(default(IReadOnlyCollection<AssignerControlViewModel>)));

        public IReadOnlyCollection<AssignerControlViewModel> ViewModelsForTouch
        {
            get => (IReadOnlyCollection<AssignerControlViewModel>) GetValue(ViewModelsForTouchProperty);
            set => SetValue(ViewModelsForTouchProperty, value);
        }

        /// <summary>
        /// One further target added after the collection's items; may be null.
        /// </summary>
        public static readonly DependencyProperty SingleViewModelForTouchProperty = DependencyProperty.Register(
            nameof(SingleViewModelForTouch), typeof(AssignerControlViewModel), typeof(PlotThumbView), new PropertyMetadata(default(AssignerControlViewModel)));

        public AssignerControlViewModel SingleViewModelForTouch
        {
            get => (AssignerControlViewModel) GetValue(SingleViewModelForTouchProperty);
            set => SetValue(SingleViewModelForTouchProperty, value);
        }

        #endregion

        /// <summary>
        /// Preview handlers run in the tunnelling phase, so the view models are notified of a press
        /// before child elements see the event.
        /// </summary>
        private void PlotThumbView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SearchDevice(true);
        }

        private void PlotThumbView_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SearchDevice(false);
        }

        private void PlotThumbView_OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            SearchDevice(true);
        }

        private void PlotThumbView_OnPreviewTouchUp(object sender, TouchEventArgs e)
        {
            SearchDevice(false);
        }
        
        /// <summary>
        /// Collects the non-null sources into a new list, collection items first and the single
        /// view model last. A press calls SendTouchOn on each, a release SendTouchOff. With both
        /// sources null the list is empty and nothing is sent.
        /// </summary>
        private void SearchDevice(bool isDown)
        {
            var viewModelsArray = ViewModelsForTouch;
            var singleVM = SingleViewModelForTouch;

            var list = new List<AssignerControlViewModel>();
            if (viewModelsArray != null)
                list.AddRange(viewModelsArray);
            if (singleVM != null)
                list.Add(singleVM);

            foreach (var vm in list)
            {
                if (isDown)
                    vm.SendTouchOn();
                else
                    vm.SendTouchOff();
            }
        }
    }
}
