namespace Zenvovan.RadikoButton.Resources
{
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Zenvovan.RadikoButton.Resources.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Cancel
        {
            get { return ResourceManager.GetString("Cancel", resourceCulture); }
        }

        public static string Close
        {
            get { return ResourceManager.GetString("Close", resourceCulture); }
        }

        public static string CloseTimetable
        {
            get { return ResourceManager.GetString("CloseTimetable", resourceCulture); }
        }

        public static string ExMsgFailedToLoadStations
        {
            get { return ResourceManager.GetString("ExMsgFailedToLoadStations", resourceCulture); }
        }

        public static string ExMsgIsolatedStorageIsNotAvailable
        {
            get { return ResourceManager.GetString("ExMsgIsolatedStorageIsNotAvailable", resourceCulture); }
        }

        public static string HomeStart
        {
            get { return ResourceManager.GetString("HomeStart", resourceCulture); }
        }

        public static string HomeViewDefault
        {
            get { return ResourceManager.GetString("HomeViewDefault", resourceCulture); }
        }

        public static string HomeViewMsgLogin
        {
            get { return ResourceManager.GetString("HomeViewMsgLogin", resourceCulture); }
        }

        public static string HomeViewRadiko
        {
            get { return ResourceManager.GetString("HomeViewRadiko", resourceCulture); }
        }

        public static string InstallSilverlightLink
        {
            get { return ResourceManager.GetString("InstallSilverlightLink", resourceCulture); }
        }

        public static string InvalidStationId
        {
            get { return ResourceManager.GetString("InvalidStationId", resourceCulture); }
        }

        public static string LinkRadikoButton2Page
        {
            get { return ResourceManager.GetString("LinkRadikoButton2Page", resourceCulture); }
        }

        public static string LinkRadikoButton2UpdatePage
        {
            get { return ResourceManager.GetString("LinkRadikoButton2UpdatePage", resourceCulture); }
        }

        public static string LinkSilverlight5Page
        {
            get { return ResourceManager.GetString("LinkSilverlight5Page", resourceCulture); }
        }

        public static string LinkTextRadikoButton2Page
        {
            get { return ResourceManager.GetString("LinkTextRadikoButton2Page", resourceCulture); }
        }

        public static string LinkTextRadikoButton2UpdatePage
        {
            get { return ResourceManager.GetString("LinkTextRadikoButton2UpdatePage", resourceCulture); }
        }

        public static string LinkTextSilverlight5Page
        {
            get { return ResourceManager.GetString("LinkTextSilverlight5Page", resourceCulture); }
        }

        public static string ManualUpdateRequiredMessage
        {
            get { return ResourceManager.GetString("ManualUpdateRequiredMessage", resourceCulture); }
        }

        public static string Minimize
        {
            get { return ResourceManager.GetString("Minimize", resourceCulture); }
        }

        public static string NotifyMessageDownloadComplated
        {
            get { return ResourceManager.GetString("NotifyMessageDownloadComplated", resourceCulture); }
        }

        public static string OK
        {
            get { return ResourceManager.GetString("OK", resourceCulture); }
        }

        public static string OpenProgramSite
        {
            get { return ResourceManager.GetString("OpenProgramSite", resourceCulture); }
        }

        public static string SettingAdd
        {
            get { return ResourceManager.GetString("SettingAdd", resourceCulture); }
        }

        public static string SettingAddAll
        {
            get { return ResourceManager.GetString("SettingAddAll", resourceCulture); }
        }

        public static string SettingArea
        {
            get { return ResourceManager.GetString("SettingArea", resourceCulture); }
        }

        public static string SettingClose
        {
            get { return ResourceManager.GetString("SettingClose", resourceCulture); }
        }

        public static string SettingDelete
        {
            get { return ResourceManager.GetString("SettingDelete", resourceCulture); }
        }

        public static string SettingDeleteAll
        {
            get { return ResourceManager.GetString("SettingDeleteAll", resourceCulture); }
        }

        public static string SettingInstall
        {
            get { return ResourceManager.GetString("SettingInstall", resourceCulture); }
        }

        public static string SettingOptionTitle
        {
            get { return ResourceManager.GetString("SettingOptionTitle", resourceCulture); }
        }

        public static string SettingOptionUseMediaElement
        {
            get { return ResourceManager.GetString("SettingOptionUseMediaElement", resourceCulture); }
        }

        public static string SettingSave
        {
            get { return ResourceManager.GetString("SettingSave", resourceCulture); }
        }

        public static string SettingStations
        {
            get { return ResourceManager.GetString("SettingStations", resourceCulture); }
        }

        public static string SettingSwitches
        {
            get { return ResourceManager.GetString("SettingSwitches", resourceCulture); }
        }

        public static string SettingTitle
        {
            get { return ResourceManager.GetString("SettingTitle", resourceCulture); }
        }

        public static string SilverlightUpgradePageCloseButton
        {
            get { return ResourceManager.GetString("SilverlightUpgradePageCloseButton", resourceCulture); }
        }

        public static string SilverlightUpgradePageMessage
        {
            get { return ResourceManager.GetString("SilverlightUpgradePageMessage", resourceCulture); }
        }

        public static string SpecialSwitchCustomize
        {
            get { return ResourceManager.GetString("SpecialSwitchCustomize", resourceCulture); }
        }

        public static string SpecialSwitchHome
        {
            get { return ResourceManager.GetString("SpecialSwitchHome", resourceCulture); }
        }

        public static string SpecialSwitchMute
        {
            get { return ResourceManager.GetString("SpecialSwitchMute", resourceCulture); }
        }

        public static string SpecialSwitchTimetable
        {
            get { return ResourceManager.GetString("SpecialSwitchTimetable", resourceCulture); }
        }
    }
}
