using System.Windows;
using System.Windows.Controls;

namespace MultiGameISOCreator
{
    /// <summary>
    /// Interaction logic for AnalyseWindow.xaml
    /// </summary>
    public partial class AnalyseWindow : Window
    {
        /// <summary>
        /// Has no code-behind logic; the label and progress bar are reached by name from outside
        /// this class.
        /// </summary>
        public AnalyseWindow()
        {
            InitializeComponent();
        }
    }
}
