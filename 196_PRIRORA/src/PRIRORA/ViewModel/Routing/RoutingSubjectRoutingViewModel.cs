/*
 * Base for routing view models built around routing subjects and one routing point. Setting
 * SubjectRoutingPoint rebuilds its label through a label provider and re-runs the queries. Enabled
 * combines checks on the current subjects, using each derived class's ValidateDisplayNumber, with
 * the base class's own answer.
 */
using System;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.Routing
{
    /// <summary>
    /// Base class for Routing view models that use a single Subject.
    /// </summary>
    public abstract class RoutingSubjectRoutingViewModel : TreeSubjectRoutingViewModel
    {
        /// <summary>
        /// Lets each derived class state its subject style; SingleSubjectRoutingViewModel returns
        /// Single.
        /// </summary>
        public abstract SubjectStyle SubjectStyle { get; }

        /// <summary>
        /// Starts as Invalid, and Enabled stays false until a real point is set.
        /// </summary>
        private IoRoutingPoint subjectRoutingPoint = IoRoutingPoint.Invalid;
        private readonly IProvidesRoutingPointLabel routingPointLabelProvider;
        private string routingPointLabel = String.Empty;

        /// <summary>
        /// Called for each routing subject from Enabled through HasInvalidDisplayNumber; one false
        /// result makes the whole model disabled.
        /// </summary>
        protected abstract bool ValidateDisplayNumber(int displayNumber);

        protected RoutingSubjectRoutingViewModel(
                QueryResultsViewModel queryResults,
                IServiceClientContextProvider contextProvider,
                GroupingMode subjectsGroupingMode = GroupingMode.ByType,
                IProvidesRoutingPointLabel routingPointLabelProvider = null)
            : base(queryResults, contextProvider, subjectsGroupingMode)
        {
            PriroraAssert.Assert(queryResults != null, "queryResults is null");

            // With no provider given, the shared DefaultRoutingPointLabelGenerator instance
            // creates labels.
            this.routingPointLabelProvider =
                routingPointLabelProvider ??
                Singleton<DefaultRoutingPointLabelGenerator>.Instance;
        }

        /// <summary>
        /// Gets or sets the routingPoint that the Subject contains.
        /// </summary>
        public IoRoutingPoint SubjectRoutingPoint
        {
            get
            {
                return subjectRoutingPoint;
            }

            set
            {
                if (subjectRoutingPoint.Equals(value))
                {
                    // No change
                    return;
                }

                subjectRoutingPoint = value;
                OnPropertyChanged("SubjectRoutingPoint");

                // The label is rebuilt before ReRunQueries, so it already matches the new point;
                // derived GetSubjects read SubjectRoutingPoint when building subjects.
                RoutingPointLabel = routingPointLabelProvider.CreateLabel(
                    subjectRoutingPoint.RoutingPoint);
                ReRunQueries();
            }
        }

        /// <summary>
        /// Gets or sets a description of the routing point being controlled.
        /// </summary>
        public string RoutingPointLabel
        {
            get
            {
                return routingPointLabel;
            }

            set
            {
                // The label starts as an empty string, so this comparison has a non-null receiver
                // the first time.
                if (routingPointLabel.Equals(value))
                {
                    // No change
                    return;
                }

                routingPointLabel = value;
                OnPropertyChanged("RoutingPointLabel");
            }
        }

        /// <summary>
        /// Derives whether or not the view model is valid.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                // ToArray enumerates Subjects once for both Any checks below; with no routing
                // subjects both checks pass and only the point and base checks decide.
                var subjects = Subjects.OfType<RoutingSubject>().ToArray();
                // Despite its name, this flag is set only by subjects whose regularity is Text.
                bool hasRegularitySubject =
                    subjects.Any(
                        subject =>
                        subject.Regularity == AssignerRegularity.Text);
                if (hasRegularitySubject)
                {
                    return false;
                }

                if (subjects.Any(HasInvalidDisplayNumber))
                {
                    return false;
                }

                // Compares against Invalid so a model whose point was never set reports disabled.
                var defaultRoutingPoint = IoRoutingPoint.Invalid;
                if (defaultRoutingPoint.Equals(SubjectRoutingPoint))
                {
                    return false;
                }

                // Only after all of these checks pass does the base class get a say.
                return base.Enabled;
            }
        }

        private bool HasInvalidDisplayNumber(RoutingSubject subject)
        {
            return
                !ValidateDisplayNumber(subject.DisplayNumber);
        }
    }
}
