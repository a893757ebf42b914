namespace MultiGameISOCreator
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for App.xaml: the program starts with MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
