// Stand-in for the Java bindings of Mono.Android (Java.Lang, Java.Util): plain .NET objects.
using System;
using System.Globalization;

namespace Java.Lang
{
    /// <summary>
    /// Base of the Java-side objects; a string converts to one, as Mono.Android lets it.
    /// </summary>
    public class Object : IDisposable
    {
        readonly string _text;

        public Object()
        {
        }

        Object(string text)
        {
            _text = text;
        }

        public static implicit operator Object(string text) => text == null ? null : new Object(text);

        public override string ToString() => _text ?? base.ToString();

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// The process's memory figures.
    /// </summary>
    public class Runtime
    {
        public static Runtime GetRuntime() => new Runtime();

        public long FreeMemory() => TotalMemory() - GC.GetTotalMemory(false);

        public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        public long TotalMemory() => Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false));
    }
}

namespace Java.Util
{
    /// <summary>
    /// The device's locale, read from the machine's culture (e.g. en_US).
    /// </summary>
    public class Locale
    {
        readonly string _name;

        public Locale(string name)
        {
            _name = name;
        }

        static Locale _default;

        /// <summary>
        /// The machine's culture unless the phone stand-in set another.
        /// </summary>
        public static Locale Default
        {
            get => _default ?? new Locale(string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name) ? "en_US" : CultureInfo.CurrentCulture.Name.Replace('-', '_'));
            set => _default = value;
        }

        public override string ToString() => _name;

        public override bool Equals(object obj) => obj is Locale other && other._name == _name;

        public override int GetHashCode() => _name.GetHashCode();
    }
}
