using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Flex.ChangeTracking
{
    /// <summary>
    /// Base of the edited data objects. BeginEdit takes the values that CancelEdit restores; while
    /// changes are tracked, a property change marks an unchanged object Modified. A new object stays
    /// New until its values are taken.
    /// </summary>
    public abstract class EditableObject<T> : IEditableObject, IEditTracking, INotifyPropertyChanged
        where T : EditableObject<T>
    {
        private Dictionary<PropertyInfo, object> _values;
        private bool _restoring;

        /// <param name="isReadOnly">The object is only read from the server and edited in place: it is
        /// never New, and its changes are always tracked.</param>
        protected EditableObject(bool isReadOnly = false)
        {
            IsReadOnly = isReadOnly;
            EditState = isReadOnly ? EditState.Unchanged : EditState.New;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsReadOnly { get; }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool Track { get; set; }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public EditState EditState { get; set; }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsChanged => EditState != EditState.Unchanged;

        /// <summary>Names of the properties that are computed from others and so are not taken or restored.</summary>
        protected virtual string[] FieldsToIgnore { get; set; } = Array.Empty<string>();

        /// <summary>Takes the current values as the ones to come back to; the object counts as unchanged.</summary>
        public void BeginEdit()
        {
            _values = EditedProperties().ToDictionary(p => p, p => p.GetValue(this));
            EditState = EditState.Unchanged;
        }

        /// <summary>Restores the values taken by BeginEdit.</summary>
        public void CancelEdit()
        {
            if (_values == null) return;
            _restoring = true;
            try
            {
                foreach (var (property, value) in _values)
                    property.SetValue(this, value);
            }
            finally
            {
                _restoring = false;
            }

            EditState = EditState.Unchanged;
        }

        public void EndEdit() => _values = null;

        /// <summary>The current values become the ones to come back to.</summary>
        public void AcceptChanges() => BeginEdit();

        protected void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property) =>
            NotifyOfPropertyChange((property.Body as MemberExpression)?.Member.Name);

        protected void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            if (!_restoring && (Track || IsReadOnly) && EditState == EditState.Unchanged)
                EditState = EditState.Modified;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Sets the field and tells of the change when the value differs.</summary>
        protected bool Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<TValue>.Default.Equals(field, value)) return false;
            field = value;
            NotifyOfPropertyChange(propertyName);
            return true;
        }

        private IEnumerable<PropertyInfo> EditedProperties() =>
            GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                            && p.DeclaringType != typeof(EditableObject<T>) && !FieldsToIgnore.Contains(p.Name));
    }
}
