using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Obrotro.Collections
{
    /// <summary>
    /// Holds property values by property name and raises <see cref="PropertyChanged"/> when a
    /// stored value changes.
    /// </summary>
    public class PropertyBag : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public T Get<T>(Expression<Func<T>> property)
        {
            return Get<T>(GetPropertyName(property));
        }

        /// <summary>
        /// Gets the value stored under the name, or default(T) when none was set.
        /// </summary>
        public T Get<T>(string propertyName)
        {
            object value;
            return _values.TryGetValue(propertyName, out value) ? (T)value : default(T);
        }

        public void Set<T>(Expression<Func<T>> property, T value)
        {
            Set(GetPropertyName(property), value);
        }

        /// <summary>
        /// Stores the value and raises <see cref="PropertyChanged"/> only when it differs from the
        /// stored one.
        /// </summary>
        public void Set<T>(string propertyName, T value)
        {
            if (EqualityComparer<T>.Default.Equals(Get<T>(propertyName), value))
            {
                return;
            }

            _values[propertyName] = value;

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
