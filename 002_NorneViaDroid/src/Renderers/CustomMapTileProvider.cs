/*
 * Supplies Google Maps tiles from the app's map tile repository. Each request looks up the image
 * bytes for the zoom and tile coordinates and wraps them as a 256 by 256 tile, or reports no tile
 * when the repository returns null. It is also registered with the Xamarin.Forms
 * DependencyService.
 */
using Xamarin.Forms;

[assembly: Dependency(typeof(NorneVia.Droid.Renderers.CustomMapTileProvider))]

namespace NorneVia.Droid.Renderers
{
    public class CustomMapTileProvider : Java.Lang.Object, global::Android.Gms.Maps.Model.ITileProvider
    {
        private static int TILE_WIDTH = 256;
        private static int TILE_HEIGHT = 256;
        private static int BUFFER_SIZE = 16 * 1024;

        private Data.Abstractions.RepositoryInterfaces.IMapTileRepository _mapTileRepo;
        private global::Android.Content.Res.AssetManager assets;

        public CustomMapTileProvider(global::Android.Content.Res.AssetManager assets, Data.Abstractions.RepositoryInterfaces.IMapTileRepository mapTileRepo)
        {
            this.assets = assets;
            _mapTileRepo = mapTileRepo;
        }

        public CustomMapTileProvider(Data.Abstractions.RepositoryInterfaces.IMapTileRepository mapTileRepo)
        {
            _mapTileRepo = mapTileRepo;
        }

        public global::Android.Gms.Maps.Model.Tile GetTile(int xValue, int yValue, int zoom)
        {
            // Waits synchronously on the repository task; the repository takes zoom first, then x
            // and y.
            byte[] image = _mapTileRepo.GetMapTile(zoom, xValue, yValue).Result;
            if (image != null)
            {
                return new global::Android.Gms.Maps.Model.Tile(TILE_WIDTH, TILE_HEIGHT, image);
            }
            else
            {
                return global::Android.Gms.Maps.Model.TileProvider.NoTile;
            }
        }
    }
}
