/*
 * Exposes the general settings (language, playing time and several on/off options) as bindable
 * properties that read and write a caller-supplied model. The constructor fills that model from
 * RegistryManager, subscribes to the model's change event so model-side changes are re-raised
 * here, and then clears the model's change flag. The supported languages sit in one static list
 * that is built on first use and shared by all instances and by the static ExistAtLanguageList
 * check. If the stored culture is not in that list, the constructor falls back to "en-US".
 */
using System;
using System.Collections.Generic;
using Common.Resources;
using Common.Util;
using AllShareCore.Models;
using AllShareCore.Models.Setting;
using AllShareCore.Models.Event;

namespace AllShareSetting.SettingViewModels
{
    public class SettingGeneralViewModel : ViewModelBase
    {
        /// <summary>
        /// The model passed to the constructor; every property reads and writes through it, so this
        /// view model keeps no setting values of its own.
        /// </summary>
        private SettingGeneralModel settingM;

        public SettingGeneralModel SettingGeneralTemp
        {
            get { return settingM; }
        }
       
        /// <summary>
        /// Passes through the model's flag, which Initialize sets to false at the end of
        /// construction.
        /// </summary>
        public Boolean IsChanged
        {
            get { return settingM.IsChanged; }
        }

        /// <summary>
        /// Static, so a single list serves every instance and ExistAtLanguageList; it stays empty
        /// until InitializeLanguageList first runs.
        /// </summary>
        static readonly private IList<LanguageSetting> _languageList = new List<LanguageSetting>();
        public IList<LanguageSetting> LanguageList
        {
            get { return _languageList; }
        }

        /// <summary>
        /// Holds a culture code such as "en-US", which is matched against the LanguageCulture of
        /// the entries in LanguageList.
        /// </summary>
        public string SelectedLanguage
        {
            get { return settingM.SelectedLanguage; }
            set
            {
                // Writes through to the model and then raises the change for bindings on this view
                // model; the setters below follow the same pattern.
                settingM.SelectedLanguage = value;
                OnPropertyChanged("SelectedLanguage");
            }
        }

        public int PlayingTime
        {
            get { return settingM.PlayingTime; }
            set
            {
                settingM.PlayingTime = value;
                OnPropertyChanged("PlayingTime");
            }
        }

        public Boolean IsAutoUpdateCheck
        {
            get { return settingM.IsAutoUpdateCheck; }
            set
            {
                settingM.IsAutoUpdateCheck = value;
                OnPropertyChanged("IsAutoUpdateCheck");
            }
        }

        public Boolean IsPlayerScreenAnimationCheck
        {
            get { return settingM.IsPlayerScreenAnimationCheck; }
            set
            {
                settingM.IsPlayerScreenAnimationCheck = value;
                OnPropertyChanged("IsPlayerScreenAnimationCheck");
            }
        }

        public Boolean IsPlayContinously
        {
            get { return settingM.IsPlayContinously; }
            set
            {
                settingM.IsPlayContinously = value;
                OnPropertyChanged("IsPlayContinously");
            }
        }

        public Boolean UseScreenSavorOnPlaying
        {
            get { return settingM.UseScreenSavorOnPlaying; }
            set { settingM.UseScreenSavorOnPlaying = value;
                OnPropertyChanged("UseScreenSavorOnPlaying");
            }
        }
        /// <summary>
        /// Order matters: load values, subscribe, build the list, apply the language fallback, then
        /// clear IsChanged, so the loading assignments do not leave the model marked as changed.
        /// </summary>
        public SettingGeneralViewModel(SettingGeneralModel settingGeneralM)
        {
            settingM = settingGeneralM;

            // Overwrites whatever values the caller's model already held with the stored ones.
            settingM.PlayingTime               = RegistryManager.PlayingTime;
            settingM.IsPlayContinously         = RegistryManager.IsPlayContinously;
            settingM.UseScreenSavorOnPlaying   = RegistryManager.UseScreenSavorOnPlaying;
            settingM.IsAutoUpdateCheck         = RegistryManager.IsAutoUpdateCheck;
            settingM.IsPlayerScreenAnimationCheck = RegistryManager.IsPlayerScreenAnimationCheck;

            settingM.SelectedLanguage          = RegistryManager.LanguageCulture;



			// Subscribed before the fallback below, so any change event the model raises for that
			// assignment is forwarded.
			settingM.PropertyChanged +=new OnPropertyChanged(OnPropertyChanged);

			InitializeLanguageList();

            // Example: a stored "fr-CA" is in the list and is kept, while "en-us" or null fails
            // the ordinal match and becomes "en-US".
            if (!ExistAtLanguageList(RegistryManager.LanguageCulture))
            {
                settingM.SelectedLanguage = "en-US";
            }
            
            // Runs last so IsChanged is false after all the assignments above.
            Initialize();
        }

        protected override void OnDispose()
        {
			// Removing with a new delegate instance works because delegates compare equal by
			// target and method.
			settingM.PropertyChanged -=new OnPropertyChanged(OnPropertyChanged);
        }

		public void Initialize()
		{
            settingM.IsChanged      = false;
        }

		/// <summary>
		/// Re-raises the model's property name unchanged, so bindings on this view model refresh
		/// when the model changes directly.
		/// </summary>
		private void OnPropertyChanged(object sender, string propertyName)
		{
            this.OnPropertyChanged(propertyName); 
		}

        /// <summary>
        /// Builds the list only once; later calls return at the count check. Display texts are read
        /// from Res on that first call, so they follow the resource culture in effect at that
        /// moment.
        /// </summary>
        private static void InitializeLanguageList()
        {
            if (_languageList.Count > 0) return;

            _languageList.Add(new LanguageSetting(Res.ASH_Language_Korean,                "ko-KR"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_USEnglish,             "en-US"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_UKEnglish,             "en-GB"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_ChineseSimple,         "zh-CN"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_ChineseTraditional,    "zh-TW"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Dutch,                 "nl-NL"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_French,                "fr-FR"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Italian,               "it-IT"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_PortuBrasil,           "pt-BR"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Portu,                 "pt-PT"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Russian,               "ru-RU"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Turkish,               "tr-TR"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Ukranian,              "uk-UA"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Spanish,               "es-ES"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Thai,                  "th-TH"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_German,                "de-DE"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Arabic,                "ar-AE"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Bulgarian,             "bg-BG"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Cantonese,             "zh-HK"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Czech,                 "cs-CZ"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Danish,                "da-DK"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Greek,                 "el-GR"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Finnish,               "fi-FI"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Canadian,              "fr-CA"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_HebrewIsrael,          "he-IL"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Hindi,                 "hi-IN"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Croatian,              "hr-HR"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Hungarian,             "hu-HU"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Indonesian,            "id-ID"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Japanese,              "ja-JP"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_NorwegianBok,          "nb-NO"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Polish,                "pl-PL"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Romanian,              "ro-RO"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Slovak,                "sk-SK"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Swedish,               "sv-SE"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Vietamese,             "vi-VN"));
            // The only entry whose text joins two resources, with " - " between them.
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Spanish + " - " + Res.ASH_Language_Region_LatinAmerica,                 "es-MX"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Malay,                 "ms-MY"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Eesti,                 "et-EE"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Lithuanian,            "lt-LT"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Persian,               "fa-IR"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Serbian,               "sr-Latn-RS"));
            _languageList.Add(new LanguageSetting(Res.ASH_Language_Latvian,               "lv-LV"));
        }



        /// <summary>
        /// Static, so a culture can be checked without an instance; it builds the list first, so it
        /// works before any view model exists. The comparison is ordinal and case-sensitive, and
        /// null input returns false.
        /// </summary>
        public static bool ExistAtLanguageList(string langCulture)
        {
            InitializeLanguageList();

            foreach (LanguageSetting langSetting in _languageList)
            {
                if (langSetting.LanguageCulture.Equals(langCulture))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Pairs a display text with its culture code; ToString returns the text, so a list control
        /// can show it without a template.
        /// </summary>
        public class LanguageSetting
        {
            private string _languageCulture;
            private string _languageText;

            public string LanguageText
            {
                get
                {
                    return _languageText;
                }
            }

            public string LanguageCulture
            {
                get
                {
                    return _languageCulture;
                }
            }

            public LanguageSetting(string languageText, string languageCulture)
            {
                _languageText = languageText;
                _languageCulture = languageCulture;
            }

            public override string ToString()
            {
                return _languageText;
            }
        }
    }
}
