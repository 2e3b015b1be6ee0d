/*
 * Defines an attached property that tags any FrameworkElement with an IoRoutingPoint, read and
 * written through the usual static Get and Set pair.
 */
using System.Windows;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.GUIFramework.Assigner
{
    public static class Routing
    {
        /// <summary>
        /// Elements that were never tagged read back IoRoutingPoint.Invalid, so callers can test
        /// against that value instead of null.
        /// </summary>
        public static readonly DependencyProperty SubjectRoutingPointProperty =
            DependencyProperty.RegisterAttached(
                "SubjectRoutingPoint",
                typeof(IoRoutingPoint),
                typeof(Routing),
                new PropertyMetadata(IoRoutingPoint.Invalid));

        public static IoRoutingPoint GetSubjectRoutingPoint(FrameworkElement element)
        {
            return (IoRoutingPoint)element.GetValue(SubjectRoutingPointProperty);
        }

        public static void SetSubjectRoutingPoint(FrameworkElement element, IoRoutingPoint subjectRoutingPoint)
        {
            element.SetValue(SubjectRoutingPointProperty, subjectRoutingPoint);
        }
    }
}
