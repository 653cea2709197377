// Stand-in for the vendor's WPFLocalization: the program's resource manager and UI culture.
using System.Globalization;
using System.Resources;
using System.Threading;

namespace WPFLocalization
{
    public static class LocalizationManager
    {
        public static ResourceManager ResourceManager { get; set; }

        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
            }
        }
    }
}
