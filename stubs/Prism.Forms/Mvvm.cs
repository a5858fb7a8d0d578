// Stand-in for Prism.Mvvm (Prism.Forms package, not served here): BindableBase and the
// view-model autowiring by naming convention.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref storage, value, propertyName))
            {
                return false;
            }
            onChanged?.Invoke();
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// AutowireViewModel="True" on NorneVia.Views.X sets its BindingContext to
    /// NorneVia.ViewModels.XViewModel, resolved from the app's container.
    /// </summary>
    public static class ViewModelLocator
    {
        internal static Func<Type, object> Resolve;

        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue != true)
            {
                return;
            }
            Type view = bindable.GetType();
            // This only appends ViewModel, so a view named FooView looks for FooViewViewModel
            // here, while Prism's default convention appends only Model to names ending in View
            // and looks for FooViewModel.
            Type viewModel = view.Assembly.GetType(view.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (viewModel != null)
            {
                bindable.BindingContext = Resolve != null ? Resolve(viewModel) : Activator.CreateInstance(viewModel);
            }
        }
    }
}
