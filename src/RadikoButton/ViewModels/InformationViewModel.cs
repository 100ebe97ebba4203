using System;
using Zenvovan.RadikoButton.Resources;
using Zenvovan.Toolkit.MVC;
using System.Windows;


namespace Zenvovan.RadikoButton.ViewModels
{
    public class InformationViewModel : ViewModelBase
    {
        /// <summary>
        /// These are plain auto-properties that raise no change notification. Set them before
        /// binding, or rebind after UpdateInformation.
        /// </summary>
        public string AppVersion { get; set; }
        public string AppCopyright { get; set; }
        public string AppCopyright2 { get; set; }
        public string Area { get; set; }
        public string Host { get; set; }

        public InformationViewModel()
        {
            // The end year is taken from the current date each time the view model is created.
            AppCopyright = string.Format("Copyright(C) 2010 - {0} Zenvovan.", DateTime.Today.Year);
            AppCopyright2 = "All right reserved.";
        }

        public void UpdateInformation()
        {
            AppVersion = string.Format("Version: {0}", App.Version);
            Area = ((App)Application.Current).Settings.AreaId;
            Host = DataService.HostUrl;
        }
    }
}
