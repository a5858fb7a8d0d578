// Stand-in for Mono.Android (Android.App, Android.OS, Android.Content, Android.Content.Res,
// Android.Views, Android.Widget, Android.Graphics, Android.Runtime): an activity with its
// lifecycle, raw resources and layouts read from the app's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";

        readonly List<BroadcastReceiver> _receivers = new List<BroadcastReceiver>();

        /// <summary>
        /// The app's resources: the Resources folder beside the app and its Resource ids.
        /// </summary>
        public virtual Res.Resources Resources { get; } = new Res.Resources(Assembly.GetEntryAssembly());

        public object GetSystemService(string name)
        {
            // Any service other than the layout inflater gives null in this stub, whereas Android
            // provides many more services.
            return name == LayoutInflaterService ? new Views.LayoutInflater(this) : null;
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            // In this stub, receivers are only kept in a list and never get a broadcast, and null
            // is always returned; Android delivers matching broadcasts and returns any sticky
            // intent the filter matches.
            _receivers.Add(receiver);
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            // An unknown receiver is ignored here, whereas Android throws IllegalArgumentException
            // for a receiver that was not registered.
            _receivers.Remove(receiver);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
    }

    public class Intent : Java.Lang.Object
    {
    }

    public class IntentFilter : Java.Lang.Object
    {
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// Resources of the app: files under Resources/{raw,layout,drawable} named as the fields of
    /// the app's Resource class that hold their ids.
    /// </summary>
    public class Resources
    {
        readonly Type _resource;

        internal Resources(Assembly app)
        {
            _resource = app?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedTypes().Any(n => n.Name == "Raw"));
        }

        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public Stream OpenRawResource(int id) => File.OpenRead(FileOf("Raw", "raw", id));

        internal string FileOf(string kind, string folder, int id)
        {
            var name = _resource.GetNestedType(kind).GetFields().First(f => f.IsStatic && f.GetValue(null) is int value && value == id).Name;
            return Directory.GetFiles(Path.Combine(Folder, folder), name + ".*").First();
        }

        internal int IdOf(string name)
        {
            return (int)_resource.GetNestedType("Id").GetField(name).GetValue(null);
        }
    }

    public class AssetManager : Java.Lang.Object
    {
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
    }

    /// <summary>
    /// An activity whose lifecycle the phone stand-in drives: Create, then Start.
    /// </summary>
    public class Activity : Content.Context
    {
        public override Content.Res.Resources Resources => new Content.Res.Resources(GetType().Assembly);

        public void Create(OS.Bundle bundle)
        {
            // In this stub the activity itself becomes Application.Context, whereas Android gives
            // the application's context there.
            Application.Context = this;
            OnCreate(bundle);
        }

        public void Start() => OnStart();

        public void Stop() => OnStop();

        protected virtual void OnCreate(OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }
    }

    public static class Application
    {
        public static Content.Context Context { get; internal set; } = new Content.Context();
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Ids are fixed in the app's Resource class here, so there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        Color(System.Drawing.Color color)
        {
            _argb = color.ToArgb();
        }

        public int ToArgb() => _argb;

        public static Color Violet => new Color(System.Drawing.Color.Violet);
        public static Color Blue => new Color(System.Drawing.Color.Blue);
        public static Color Brown => new Color(System.Drawing.Color.Brown);
        public static Color Purple => new Color(System.Drawing.Color.Purple);
        public static Color DarkBlue => new Color(System.Drawing.Color.DarkBlue);
        public static Color Coral => new Color(System.Drawing.Color.Coral);
        public static Color Teal => new Color(System.Drawing.Color.Teal);
        public static Color Crimson => new Color(System.Drawing.Color.Crimson);
        public static Color Orange => new Color(System.Drawing.Color.Orange);
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible,
        Invisible,
        Gone
    }

    /// <summary>
    /// A view inflated from a layout file: its id, text, image and children.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public int Id { get; internal set; }

        public ViewStates Visibility { get; set; }

        public List<View> Children { get; } = new List<View>();

        public T FindViewById<T>(int id) where T : View
        {
            return Id == id ? this as T : Children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
        }
    }

    public class ViewGroup : View
    {
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Content.Context _context;

        internal LayoutInflater(Content.Context context)
        {
            _context = context;
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var resources = _context.Resources;
            var view = Build(XElement.Load(resources.FileOf("Layout", "layout", resource)), resources);
            if (root != null && attachToRoot)
            {
                root.Children.Add(view);
            }
            // The inflated view is returned even when it was attached to root; Android returns
            // root in that case.
            return view;
        }

        static View Build(XElement element, Content.Res.Resources resources)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // Elements other than TextView and ImageView, custom views included, become plain
            // ViewGroups, and text is taken literally, so an @string reference stays unresolved;
            // Android inflates the named class and resolves such references.
            View view = element.Name.LocalName switch
            {
                "TextView" => new Widget.TextView { Text = (string)element.Attribute(android + "text") },
                "ImageView" => new Widget.ImageView(),
                _ => new ViewGroup()
            };
            var id = (string)element.Attribute(android + "id");
            if (id != null)
            {
                view.Id = resources.IdOf(id.Substring(id.IndexOf('/') + 1));
            }
            view.Children.AddRange(element.Elements().Select(e => Build(e, resources)));
            return view;
        }
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        public string Text { get; set; }
    }

    public class ImageView : Views.View
    {
        public int ImageResource { get; private set; }

        public void SetImageResource(int resId)
        {
            ImageResource = resId;
        }
    }
}
