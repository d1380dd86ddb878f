/*
 * Application class whose startup override only calls the base startup and adds no behaviour.
 */
using System.Windows;
using System.Windows.Threading;
namespace Pelleren.Support
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs eventArguments)
        {
            base.OnStartup(eventArguments);            
        }
    }
} 
