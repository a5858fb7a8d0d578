using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace NorneVia.ViewControls.Tordenia.CustomMap
{
    /// <summary>
    /// Bindable base with a setter for backing fields that raises change notifications.
    /// </summary>
    public class TKBase : BindableObject
    {
        /// <summary>
        /// Sets the backing store of a field, and raises the PropertyChanged event if the value changed
        /// </summary>
        /// <typeparam name="T">Type of the field</typeparam>
        /// <param name="field">The member field that holds the value</param>
        /// <param name="value">The new value of the Property</param>
        /// <param name="propertyName">Optional, defaults to the property name of the caller</param>
        /// <returns><c>true</c>, if the value changed</returns>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName]string propertyName = null)
        {
            // A null field always takes the value and raises PropertyChanged, even when the new
            // value is also null. Only a non-null field equal to the value is left as is.
            if (field != null && (EqualityComparer<T>.Default.Equals(field, value)))
            {
                return false;
            }

            field = value;

            OnPropertyChanged(propertyName);

            return true;

        }
    }
}
