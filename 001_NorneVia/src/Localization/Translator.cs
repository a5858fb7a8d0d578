using System.ComponentModel;
using System.Resources;
using System.Reflection;

namespace NorneVia.Localization
{
	public class Translator : INotifyPropertyChanged
    {
        const string ResourceId = "NorneVia.Localization.AppRes";

        ResourceManager _resmgr;

        /// <summary>
        /// Same resource name as AppRes, but a separate ResourceManager created on first use.
        /// </summary>
        ResourceManager Resmgr => _resmgr ??(_resmgr = new ResourceManager(ResourceId, IntrospectionExtensions.GetTypeInfo(typeof(Translator)).Assembly));

		/// <summary>
        /// Gets translation item 
		/// </summary>
		public string this[string text]
		{
			get
			{
				// A null AppRes.Culture makes ResourceManager use the current UI culture. A
				// missing key returns the key itself, so untranslated keys show as their raw name.
				string localizedText = Resmgr.GetString (text, AppRes.Culture);
				if (localizedText == null) {
					localizedText = text;
				}
				return localizedText;
			}
		}

        static Translator _translator;
        public static Translator Instance => _translator ?? (_translator = new Translator());

        public event PropertyChangedEventHandler PropertyChanged;

        #region Actions

        /// <summary>
        /// This function is used to call PropertyChanged event on main class instance
        /// The action on the Resx file will call this class, so it will call all the other parts that is binded to 
        /// this class 
        /// </summary>
        public void Invalidate()
        {
            // Clears the cached code so the next GetCurrentLanguageCode reads AppRes.Culture again. Set
            // AppRes.Culture before calling this.
            _currentLanguageCode = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
        }
        #endregion

        private string _currentLanguageCode;
        public string GetCurrentLanguageCode()
        {  
            if (string.IsNullOrEmpty(_currentLanguageCode))
                _currentLanguageCode = AppRes.Culture?.TwoLetterISOLanguageName ?? "en";

            return _currentLanguageCode;
        }
	}

}
