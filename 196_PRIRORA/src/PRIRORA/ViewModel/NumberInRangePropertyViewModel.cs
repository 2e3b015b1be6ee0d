/*
 * An integer property confined to MinValue..MaxValue inclusive. The increment and decrement
 * commands either stop at the limits or wrap around when Wrap is set. A nested validation rule
 * checks typed text against the same range test used for set requests. Changing either limit
 * re-clamps the current value.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using PRIRORA.DisplayUtils;

namespace PRIRORA.ViewModel
{

   public class NumberInRangePropertyViewModel : IncDecPropertyViewModel<int>
   {

      /// <summary>
      /// The rule holds no range of its own. It calls the function supplied by the owning view
      /// model, so it always uses the current MinValue and MaxValue.
      /// </summary>
      private class RangeValidationRule : ValidationRule
      {
         Func<int, bool> m_RangeValidationFunc;
         static readonly ValidationResult s_outOfRangeResult = new ValidationResult(false, "Not a valid number in range");

         public override ValidationResult Validate(object value, CultureInfo cultureInfo)
         {
            int userValue;
            // Null, unparsable text and out-of-range numbers all return the same failure result.
            // For example, with range 1..10, "abc" and "11" both fail.
            if ((value == null) || (!int.TryParse(value.ToString(), out userValue)) || (!m_RangeValidationFunc(userValue)))
            {
               return s_outOfRangeResult;
            }

            return ValidationResult.ValidResult;
         }

         public void SetRangeValidationFunction(Func<int, bool> rangeValidationFunc)
         {
            m_RangeValidationFunc = rangeValidationFunc;
         }
      }

      #region Fields

      int m_MinValue;
      int m_MaxValue;

      #endregion

      #region Properties and indexers

      public int MinValue
      {
         get { return m_MinValue; }
         set
         {
            m_MinValue = value;
            TestValidationAndSetValue();
         }
      }

      public int MaxValue
      {
         get { return m_MaxValue; }
         set
         {
            m_MaxValue = value;
            TestValidationAndSetValue();
         }
      }

      public bool Wrap { get; set; }

      #endregion

      #region Construction

      /// <summary>
      /// With no default given, the minimum is used as the default value.
      /// </summary>
      public NumberInRangePropertyViewModel(int minNumber, int maxNumber) : this(minNumber, maxNumber, minNumber)
      {
      }

      public NumberInRangePropertyViewModel(int minNumber, int maxNumber, int defaultNumber)
         : base(CharacterSet.Latin, new RangeValidationRule())
      {
         ((RangeValidationRule)ValidationRules[0]).SetRangeValidationFunction(TestValueAgainstRange);
         // Each setter re-clamps Value, but the first call still clamps against the old MaxValue.
         // For example, with Value 0 and limits 1..10, setting MinValue clamps to 0, which fails
         // the 1..0 range test, so nothing is displayed. Setting MaxValue then clamps to 1 and
         // displays it.
         MinValue = minNumber;
         MaxValue = maxNumber;
         StoreDefaultValue(defaultNumber);
      }

      #endregion

      #region Methods

      bool TestValueAgainstRange(int value)
      {
         return ((value >= MinValue) && (value <= MaxValue));
      }

      public override void Increment()
      {
         // At the upper limit, the value stays put unless Wrap is set. For example, with range
         // 1..10 and Value 10, Increment gives 1 with Wrap and 10 without.
         if (Value < MaxValue)
         {
            Value++;
         }
         else if (Wrap)
         {
            Value = MinValue;
         }
      }

      public override void Decrement()
      {
         // Mirrors Increment: for example, with range 1..10 and Value 1, Decrement gives 10 with
         // Wrap and stays at 1 without.
         if (Value > MinValue)
         {
            Value--;
         }
         else if (Wrap)
         {
            Value = MaxValue;
         }
      }

      protected override void ProcessSetValueRequest(int value)
      {
         // Out-of-range requests are dropped silently rather than clamped.
         if (TestValueAgainstRange(value)) Display(value);
      }

      private void TestValidationAndSetValue()
      {
         // Clamps the current value into the new limits. For example, with limits 5..10 and Value
         // 12, it requests 10.
         ProcessSetValueRequest(Math.Min(MaxValue, Math.Max(MinValue, Value)));
      }

      #endregion
   }
}
