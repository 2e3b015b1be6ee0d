/*
 * Abstract base for typed properties that commands can step up or down, that validation rules
 * check, and that can be reset to a stored default. The constructor copies the rules and sets the
 * character set. It then points RequestSetValue and the two commands at abstract methods, so
 * subclasses supply the stepping and set-value behaviour. A subclass calls StoreDefaultValue to
 * supply GetDefaultValue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.ConfigImportExport;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel
{
   public abstract class IncDecPropertyViewModel<T> : PropertyViewModel<T>
   {
      #region Fields

      readonly List<ValidationRule> m_ValidationRules;
      T m_DefaultValue;
      ICommand m_IncrementCommand;
      ICommand m_DecrementCommand;
      CharacterSet m_CharacterSet = CharacterSet.Unicode;

      #endregion

      #region Properties and indexers

      public ICommand IncrementCommand
      {
         get { return m_IncrementCommand; }
         private set { m_IncrementCommand = value; }
      }

      public ICommand DecrementCommand
      {
         get { return m_DecrementCommand; }
         private set { m_DecrementCommand = value; }
      }

      public CharacterSet CharacterSet
      {
         get { return m_CharacterSet; }
         internal set
         {
            // Returning on an equal value avoids a redundant change notification to bindings.
            if (m_CharacterSet == value) return;
            m_CharacterSet = value;
            OnPropertyChanged(nameof(CharacterSet));
         }
      }

      public List<ValidationRule> ValidationRules
      {
         get { return m_ValidationRules; }
      }

      #endregion

      #region Construction

      protected IncDecPropertyViewModel(CharacterSet characterSet, params ValidationRule[] validationRules)
      {
         // ToList copies the params array, so later changes to the caller's array do not affect
         // the rules. No rules gives an empty list.
         m_ValidationRules = validationRules.ToList();
         CharacterSet = characterSet;
         // The delegates and commands are set once here. Increment, Decrement and
         // ProcessSetValueRequest dispatch to the subclass overrides.
         SetSelfReferences();
      }

      void SetSelfReferences()
      {
         RequestSetValue = ProcessSetValueRequest;
         IncrementCommand = new SimpleCommand() { ExecuteDelegate = x => Increment() };
         DecrementCommand = new SimpleCommand() { ExecuteDelegate = x => Decrement() };
      }

      #endregion

      public abstract void Increment();
      public abstract void Decrement();
      protected abstract void ProcessSetValueRequest(T value);

      protected void StoreDefaultValue(T defaultValue)
      {
         m_DefaultValue = defaultValue;
         // GetDefaultValue is assigned only here, so it stays unset until a subclass supplies a
         // default.
         GetDefaultValue = GetDefaultValueActual;
      }

      public void Reset()
      {
         // Reset does nothing when no SetToDefault command has been provided.
         if (SetToDefault != null)
         { 
            SetToDefault.Execute(null);
         }
      }

      T GetDefaultValueActual()
      {
         return m_DefaultValue;
      }
   }
}
