/*
 * Gives model classes property-change notification and a dirty flag. Setters route through
 * OnPropertyChanged, which stores the new value and then raises PropertyChanged.
 * OnTrackedPropertyChanged first sets IsChanged when the value differs. IsChanged notifies through
 * the same path, so a view sees both the property and the flag change. SetDirty and AcceptChanges
 * set and clear the flag by hand.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Driver
{
    public class ModelBase : INotifyPropertyChanged, IChangeTracking
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void InvokePropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void OnTrackedPropertyChanged<T>(ref T storage, T value, bool setDirty = true, [CallerMemberName] string propertyName = null)
        {
            // A null old value always counts as a change, so storing null over null still marks
            // the model dirty. Passing setDirty false stores and notifies without touching the
            // flag.
            if (setDirty && (storage == null ||  !storage.Equals(value)))
                this.IsChanged = true;
            this.OnPropertyChanged(ref storage, value, propertyName);
        }

        public void OnPropertyChanged<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            storage = value;
            this.InvokePropertyChanged(propertyName);
        }

        public void InvokePropertyChanged(string propertyName, Action callback)
        {
            InvokePropertyChanged(propertyName);
            if ((this.PropertyChanged != null) && (callback != null))
                callback();

        }

        public void SetDirty()
        {
            IsChanged = true;
        }

        public void AcceptChanges()
        {
            IsChanged = false;
        }

        private bool _isChanged;
        [XmlIgnore]
        public bool IsChanged
        {
            get { return _isChanged; }
            protected set { OnPropertyChanged(ref _isChanged, value); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
