/*
 * Lets the user pick a map layer. OnNavigatedTo receives the current choice under
 * "selectedMapLayer" and builds a fixed list of four layers, of which only the two Google layers
 * are enabled. Selecting a layer returns it to the previous page under "mapLayer".
 */
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Models;
using NorneVia.Services;
using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace NorneVia.ViewModels
{
    public class RouteMapLayersPageViewModel : BaseViewModel
    { 
        List<MapLayerType> _mapLayers;
        MapLayerType _selectedMapLayer;

        public List<MapLayerType> MapLayers
        {
            get => _mapLayers;
            set => SetProperty(ref _mapLayers, value);
        }

        public MapLayerType SelectedMapLayer
        {
            get => _selectedMapLayer;
            set => SetProperty(ref _selectedMapLayer, value);
        }

        public ICommand MapLayerSelectedCommand { get; private set; }

        public RouteMapLayersPageViewModel(INavigationService navigationService) : base(navigationService) 
        {
            // The generic command receives the tapped layer as its command parameter.
            MapLayerSelectedCommand = new DelegateCommand<MapLayerType>(OnMapLayerSelected);
        }

        void OnMapLayerSelected(MapLayerType mapLayer)
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("mapLayer", mapLayer);
            // The GoBackAsync task is not awaited, so this method returns before the navigation
            // finishes.
            _navigationService.GoBackAsync(navigationParameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.ContainsKey("selectedMapLayer"))
            {
                // If the parameter is not a MapLayerType, the as cast leaves SelectedMapLayer
                // null.
                SelectedMapLayer = parameters["selectedMapLayer"] as MapLayerType; 
            }

            // The list is built only once per view-model instance and reused on later navigations.
            if (MapLayers == null) {
                MapLayers = new List<MapLayerType> {
                    new MapLayerType { LayerName = "Street", LayerSource ="Google", IsEnabled = true },
                    new MapLayerType { LayerName = "Satellite", LayerSource ="Google", IsEnabled = true },
                    new MapLayerType { LayerName = "Normal", LayerSource ="Open Street Map", IsEnabled = false },
                    new MapLayerType { LayerName = "Normal", LayerSource ="HGSS Map", IsEnabled = false },
                };
            }
        }


 
    }
}
