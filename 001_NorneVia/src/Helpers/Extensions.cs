using NorneVia.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorneVia.Helpers
{
    public static class Extension
    {
        /// <summary>
        /// Multiset equality: true when both hold the same elements with the same counts, in any
        /// order. E.g. {1,1,2} vs {2,1,1} is true, but {1,1,2} vs {1,2,2} is false. A null on
        /// either side, even both, gives false. Count() and the loops below each enumerate the
        /// sequences, so they must yield the same items every time.
        /// </summary>
        public static bool UnorderedEqual<T>(this IEnumerable<T> a, IEnumerable<T> b)
        {
            // if either of the enumerables are null, the's the end of the story.
            if (a == null || b == null)
                return false;

            // enumerables of different length cannot have equal contents.
            if (a.Count() != b.Count())
            {
                return false;
            }

            // Dictionary keys cannot be null, so a null element in either sequence throws here
            // rather than comparing.
            Dictionary<T, int> countByElement = new Dictionary<T, int>();

            // count the number of times each element occurs in 'a'
            foreach (T item in a)
            {
                if (countByElement.TryGetValue(item, out int currentCount))
                    countByElement[item] = currentCount + 1;
                else
                    countByElement.Add(item, 1);
            }

            // subtract the number of times each element occurs in 'b', return false when the count for an element
            // is not present, or when it drops below zero.
            foreach (T item in b)
            {
                if (countByElement.TryGetValue(item, out int currentCount))
                {
                    // A count already at zero means b holds more copies of this element than a.
                    if (currentCount == 0)
                        return false;
                    
                    countByElement[item] = currentCount - 1;
                }
                else
                {
                    return false;
                }
            }

            // if all elements have a 0 count, the enumerables have the same number of all their elements.
            foreach (int count in countByElement.Values)
            {
                if (count != 0)
                {
                    return false;
                }
            }

            return true;
        }

    }

    /// <summary>
    /// Class used as view model for searching
    /// </summary>
    public class FilterItem : Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// Unlike the other properties, this one raises no change notification when set.
        /// </summary>
        public RouteFilterType RouteFilterType { get; set; }
        private Xamarin.Forms.ImageSource _image; 
        public Xamarin.Forms.ImageSource Image { get => _image; set => SetProperty(ref _image, value); }
        private string _value; 
        public string Value { get => _value; set => SetProperty(ref _value, value); }
        private string _text; 
        public string Text { get => _text; set => SetProperty(ref _text, value); }
        private string _details; 
        public string Details { get => _details; set => SetProperty(ref _details, value); }
        private bool _isSelected; 
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }

    /// <summary>
    /// Class that holds a value of the event
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GenericEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Settable after construction, so handlers can replace the carried value.
        /// </summary>
        public T Value { get; set; }
        public GenericEventArgs(T value)
        {
            Value = value;
        }
    }
}
