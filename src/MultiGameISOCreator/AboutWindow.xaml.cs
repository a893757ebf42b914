using System;
using System.Reflection;
using System.Windows;

namespace MultiGameISOCreator
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            // This must run first because the named text blocks filled below exist only after the
            // markup is loaded.
            InitializeComponent();

            // AssemblyTitle never returns an empty caption here: an empty or missing title
            // attribute falls back to the assembly file name.
            this.Title = String.Format("About {0}", AssemblyTitle);
            this.lblProductName.Text = AssemblyProduct;
            this.lblVersion.Text = String.Format("Version {0}F+", AssemblyVersion);
            this.lblCopyright.Text = AssemblyCopyright;
            // This line is a fixed literal and is not read from any assembly attribute.
            this.lblVersionExtra.Text = String.Format("Uses GCOS MultiGame version {0} from sample_dev.", "v4.0F+");
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Assembly Attribute Accessors

        public string AssemblyTitle
        {
            get
            {
                // Inherited attributes are not searched, and only the first match is used.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // An empty title falls through to the file-name fallback below instead of
                    // producing an empty caption.
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                // CodeBase is a file URI, so only its last segment minus the extension is kept;
                // for example ".../MultiGameISOCreator.exe" gives "MultiGameISOCreator".
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                Int32 major = Assembly.GetExecutingAssembly().GetName().Version.Major;
                Int32 minor = Assembly.GetExecutingAssembly().GetName().Version.Minor;
                Int32 build = Assembly.GetExecutingAssembly().GetName().Version.Build;
                return String.Format("{0}.{1}.{2}", major, minor, build);
            }
        }

        public string AssemblyDescription
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                // A missing attribute yields an empty string instead of null, so callers can
                // assign the result straight to a text property.
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion
    }
}
