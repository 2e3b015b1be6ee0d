/*
 * Defines parameters, the leaf elements of the tree. The non-generic base holds the type and
 * access level and raises ValueUpdated, which the provider client listens to. The generic subclass
 * stores a typed value under a lock and raises the event only when the value actually changes.
 * Subclasses supply parsing from text and formatting to text, which CreateGlowElement uses to
 * build the Glow value.
 */
using System;
using System.Globalization;
using EmberLib.Glow;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.EmberPlus
{
	public abstract class EmberPlusParameter : EmberPlusElement
	{
		protected readonly ParameterType m_type;
		protected readonly ParameterAccessLevel m_accessLevel;

		protected EmberPlusParameter(string name, ParameterType type, ParameterAccessLevel accessLevel) : base(name)
		{
			m_type = type;
			m_accessLevel = accessLevel;
		}

		public int Type => (int)m_type;

		public int Access => (int)m_accessLevel;

		public event EventHandler<ValueEventArgs> ValueUpdated;

		protected void OnValueUpdated()
		{
			ValueUpdated?.Invoke(this, BuildValueEventArgs());
		}

		public override string ToString()
		{
			return base.ToString() + " " +
				   DisposeSymbol + " <" +
				   ChangeAssistant + "> (" +
				   EnableDatabase + ")";
		}

		internal string ChangeAssistant => EnumValueHelper<ParameterType>.GetEnumValueDisplayName(m_type);
		internal string EnableDatabase => EnumValueHelper<ParameterAccessLevel>.GetEnumValueDisplayName(m_accessLevel);
		abstract internal string DisposeSymbol {get;}

		public abstract bool RequestSetValue(GlowValue value);

		protected abstract ValueEventArgs BuildValueEventArgs();
	}

	public abstract class EmberPlusParameter<TValue> : EmberPlusParameter
	{
		private TValue m_value;
		private readonly object m_valueLock = new object();

		protected EmberPlusParameter(string name, ParameterType type, ParameterAccessLevel accessLevel, TValue defaultValue = default) : base(name, type, accessLevel)
		{
			// Raises no event when defaultValue equals the field's default, because
			// RequestSetValue finds no change.
			RequestSetValue(defaultValue);
		}

		protected TValue Value { get => m_value; private set => m_value = value; }

		internal override GlowContentElement CreateGlowElement()
		{
			return new GlowQualifiedParameter(GetPath())
			{
				Identifier = Name,
				Value = GlowValue.TryParse(BuildStringValue(), Type, CultureInfo.InvariantCulture, out GlowValue parsed) ? parsed : GlowValue.Null,
				Type = Type,
				Access = Access,
			};
		}

		public bool RequestSetValue(TValue value)
		{
			bool changed = false;

			lock (m_valueLock)
			{
				// object.Equals treats two nulls as equal and handles a null current value.
				if (!Equals(Value, value))
				{
					Value = value;
					changed = true;
				}
			}

			// The event is raised outside the lock, so handlers that send over the network do not
			// hold m_valueLock.
			if (changed)
			{
				OnValueUpdated();
			}

			return changed;
		}

		public override bool RequestSetValue(GlowValue value)
		{
			// Converts the incoming Glow value to text and passes it to the subclass's string
			// overload; a null value passes null.
			return RequestSetValue(value?.ToString());
		}

		internal override string DisposeSymbol => BuildStringValue();

		abstract protected string BuildStringValue();

		abstract protected bool RequestSetValue(string value);
	}
}
