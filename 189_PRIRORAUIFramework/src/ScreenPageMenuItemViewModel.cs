using System.ComponentModel;
using System.Linq;

namespace PRIRORA.UIFramework
{
    // This class is here because WPF cannot bind XAML data in generic user controls.
    public abstract class ScreenPageMenuItemViewModel : ViewModel
    {
        bool m_enabled;
        bool m_checked;
        string m_name;

        protected ScreenPageMenuItemViewModel()
        {
            // Items start enabled and unchecked.
            m_enabled = true;
        }

        public string Name
        {
            get { return m_name; }
            protected set { m_name = value; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                // Notifies only on a real change, so rebinding the same value raises nothing.
                if (value != m_enabled)
                {
                    m_enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        public bool Checked
        {
            get { return m_checked; }
            set
            {
                if (value != m_checked)
                {
                    m_checked = value;
                    OnPropertyChanged("Checked");
                }
            }
        }
    }

    /// <summary>
    /// TEnum is meant to be an enum; a non-enum struct has no field named by ToString, so GetField
    /// returns null and the constructor throws.
    /// </summary>
    public class ScreenPageMenuItemViewModel<TEnum> : ScreenPageMenuItemViewModel where TEnum : struct
    {
        TEnum m_item;

        public ScreenPageMenuItemViewModel(TEnum item)
        {
            Item = item;
            // Name is fixed at construction from the enum value.
            Name = GetDescription(item);
        }

        public TEnum Item
        {
            get { return m_item; }
            private set { m_item = value; }
        }

        // Gets the Description from the DescriptionAttribute; if it doesn't exist, returns the name of the element.
        private string GetDescription(TEnum item)
        {
            // Get the Description attribute value for this enum value  
            var descriptions = (DescriptionAttribute[])item.GetType().GetField(item.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            // With more than one DescriptionAttribute, the first one found is used.
            return descriptions.Any() ? descriptions.First().Description : item.ToString();
        }
    }
}
