/*
 * Holds one string for binding, and raises a change notification for Value on every set, even when
 * the text is unchanged.
 */
namespace PRIRORA.UIFramework
{
   public class StringViewModel : ViewModel
   {
      private string internalValue;

      public StringViewModel()
      {
      }

      public string Value
      {
         get
         {
            return internalValue;
         }
         set
         {
            internalValue = value;
            OnPropertyChanged("Value");
         }
      }
   }
}
