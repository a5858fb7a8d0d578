/*
 * A menu bar view that runs a looping loading-bar animation while its bound view model reports a
 * sync in progress, and sends logo and menu taps to view model commands. On each binding context
 * change the PropertyChanged subscription moves to the new view model. Each IsSyncInProgress
 * change cancels the current animation token, if any, and starts a new loop only when the flag is
 * now true.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using NorneVia.Helpers;
using NorneVia.ViewModels;

using Xamarin.Forms;

namespace NorneVia.ViewControls
{
    public partial class MenuBarView : ContentView
    {
        /// <summary>
        /// Kept so the handler can be detached from this view model when the binding context
        /// changes.
        /// </summary>
        private BaseViewModel _baseViewModel;
        private Task _pendingTask;
        private CancellationTokenSource _cancellationSource;

        public MenuBarView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Detaching first stops the previous view model's sync changes from restarting the
            // animation.
            if (_baseViewModel != null)
                _baseViewModel.PropertyChanged -= ViewModel_PropertyChanged;

            // A context that is not a BaseViewModel leaves the view unsubscribed.
            _baseViewModel = BindingContext as BaseViewModel;

            if (_baseViewModel != null)
            {
                _baseViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (_baseViewModel != null && e.PropertyName == nameof(BaseViewModel.IsSyncInProgress))
                {
                    // Cancelling makes the running loop exit at its next check.
                    if (_cancellationSource != null && !_cancellationSource.IsCancellationRequested)
                    {
                        _cancellationSource.Cancel();
                        _cancellationSource.Dispose();
                    }

                    // When sync has ended, nothing restarts, so the loop stays stopped.
                    if (_baseViewModel?.IsSyncInProgress ?? false)
                    {
                        _cancellationSource = new CancellationTokenSource();
                        _pendingTask = AnimateLoadingBar(_cancellationSource.Token);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while animateing loading bar");
            }
        }

        private async Task AnimateLoadingBar(CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    if (loadingAnimation.Height != 3)
                    {
                        loadingAnimation.HeightRequest = 3;
                    }

                    if (loadingAnimation.Width > 0)
                    {
                        // Each pass slides loadingPart to the right edge over 1500 ms. WhenAny
                        // caps the wait at 1.5 s even if the animation does not complete.
                        await Task.WhenAny(Task.Delay(1500), 
                            loadingPart.TranslateTo(loadingAnimation.Width, loadingPart.Y, 1500, Easing.Linear)
                        );
                        // Moves the part one full width left of the start, so the next sweep
                        // enters from the left edge.
                        loadingPart.TranslationX = -loadingPart.Width;
                    }
                    else
                    {
                        // A width of 0 means the bar has no width yet, so the loop polls every 500
                        // ms.
                        await Task.Delay(500);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while animateing loading bar");
            }
        }
        
        private string GetParentView()
        {
            Element parent = Parent;

            // Climbs the parents until an element whose ToString starts with
            // "NorneVia.Views"; returns null when none does.
            while (parent != null && !parent.ToString().StartsWith("NorneVia.Views"))
            {
                parent = parent.Parent;
            }

            if (parent == null)
            {
                return null;
            }

            return parent.ToString();
        }

        /// <summary>
        /// Does nothing if the context is not a BaseViewModel or the command is null.
        /// </summary>
        private void OnLogoTapped(object s, EventArgs e)
        {
            (BindingContext as BaseViewModel)?.NavigateToRegionsCommand?.Execute(null);
        }

        private void OnMenuTapped(object s, EventArgs e)
        {
            (BindingContext as BaseViewModel)?.ShowMainMenuCommand?.Execute(null);
        }
    }
}
