/*
 * Answers whether an IProvidesSubjects object's subject collection has a given I/O style, with
 * shortcuts for source and destination. A provider whose SubjectCollection is null counts as
 * having no style, so every check then returns false.
 */
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.Routing.Remote
{
   public static class ProvidesSubjectsExtensions
   {
      public static bool SubjectsAreSources(this IProvidesSubjects subjectsProvider)
      {
         return subjectsProvider.SubjectsHaveIOStyle(RoutingAssignerArgs.IoStyle.Source);
      }

      public static bool SubjectsAreDests(this IProvidesSubjects subjectsProvider)
      {
         return subjectsProvider.SubjectsHaveIOStyle(RoutingAssignerArgs.IoStyle.Destination);
      }

      public static bool SubjectsHaveIOStyle(this IProvidesSubjects subjectsProvider, RoutingAssignerArgs.IoStyle ioStyle)
      {
         var subjectCollection = subjectsProvider.SubjectCollection;
         return subjectCollection != null && subjectCollection.IOStyle == ioStyle;
      }
   }
}
