/*
 * Wires up the dependency container and hands view models to XAML bindings. The static constructor
 * runs once, before the first instance or static member is used. It points ServiceLocator at
 * SimpleIoc.Default, registers the design-time or the runtime IOrvarService, and then registers
 * every view model type. The instance properties only resolve from that container, so all view
 * models share one IOrvarService and each property returns the same instance on every call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;
using Immediate.Orvar.Data.Interfaces;
using Immediate.Orvar.Data;
using Immediate.Orvar.Design;
using Immediate.Orvar.Data.DataObjects;
using NLog;

/*
  In App.xaml:
  <Application.Resources>
      <vm:ViewModelLocator xmlns:vm="clr-namespace:Immediate.Orvar.ViewModel"
                           x:Key="Locator" />
  </Application.Resources>
  
  In the View:
  DataContext="{Binding Source={StaticResource Locator}, Path=ViewModelName}"

  You can also use Blend to do all this with the tool's support.
  See http://www.galasoft.ch/mvvm
*/

namespace Immediate.Orvar.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        private static Logger log;

        static ViewModelLocator()
        {
            log = LogManager.GetCurrentClassLogger();
            log.Debug("Initializing ViewModelLocator");
            try
            {

                // This must run before any property getter, because the getters resolve through
                // ServiceLocator.Current and need a provider to be set.
                ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
                // In the designer, DesignDataService supplies fixed sample patients; at run time
                // OrvarService is used. If an IOrvarService is already registered, the guard skips
                // this step, so the earlier registration is kept.
                if (ViewModelBase.IsInDesignModeStatic)
                {
                    // Create design time view models
                    if(!SimpleIoc.Default.IsRegistered<IOrvarService>())
                        SimpleIoc.Default.Register<IOrvarService, DesignDataService>();
                }
                else
                {
                    // Create run time view models
                    if(!SimpleIoc.Default.IsRegistered<IOrvarService>())
                        SimpleIoc.Default.Register<IOrvarService, OrvarService>();
                }

                // Each IsRegistered check stops SimpleIoc from throwing on a duplicate
                // registration. Registering only records the type; the instance is built on first
                // request, and constructor parameters such as IOrvarService are resolved from the
                // container.
                if(!SimpleIoc.Default.IsRegistered<MainViewModel>())
                    SimpleIoc.Default.Register<MainViewModel>();
                if (!SimpleIoc.Default.IsRegistered<PatientDisplayViewModel>())
                    SimpleIoc.Default.Register<PatientDisplayViewModel>();
                if (!SimpleIoc.Default.IsRegistered<PatientEditViewModel>())
                    SimpleIoc.Default.Register<PatientEditViewModel>();
                if (!SimpleIoc.Default.IsRegistered<TitleScreenViewModel>())
                    SimpleIoc.Default.Register<TitleScreenViewModel>();
                if (!SimpleIoc.Default.IsRegistered<ChooseTestViewModel>())
                    SimpleIoc.Default.Register<ChooseTestViewModel>();
                if (!SimpleIoc.Default.IsRegistered<SquaresViewModel>())
                    SimpleIoc.Default.Register<SquaresViewModel>();
                if (!SimpleIoc.Default.IsRegistered<SurrealityViewModel>())
                    SimpleIoc.Default.Register<SurrealityViewModel>();
                if (!SimpleIoc.Default.IsRegistered<InstructionsViewModel>())
                    SimpleIoc.Default.Register<InstructionsViewModel>();
                if (!SimpleIoc.Default.IsRegistered<DotViewModel>())
                    SimpleIoc.Default.Register<DotViewModel>();
                if (!SimpleIoc.Default.IsRegistered<ConstantMonitorViewModel>())
                    SimpleIoc.Default.Register<ConstantMonitorViewModel>();
                if(!SimpleIoc.Default.IsRegistered<ResultsViewModel>())
                    SimpleIoc.Default.Register<ResultsViewModel>();

                
            }
            catch (Exception e)
            {
                // Rethrowing from a static constructor surfaces as a TypeInitializationException,
                // and every later use of the type fails the same way.
                log.Error("Fatal Error", e);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification =
                "This non-static member is needed for data binding purposes.")]
        public MainViewModel Main
        {
            // SimpleIoc keeps one default instance per type, so every binding to Main gets the
            // same view model.
            get { return ServiceLocator.Current.GetInstance<MainViewModel>(); }
        }

        /// <summary>
        /// Only Main, Display and EditPatient are exposed here; the other registered view models
        /// can't be reached through this class.
        /// </summary>
        public PatientDisplayViewModel Display
        {
            get { return ServiceLocator.Current.GetInstance<PatientDisplayViewModel>();}
        }

        public PatientEditViewModel EditPatient
        {
            get { return ServiceLocator.Current.GetInstance<PatientEditViewModel>();}
        }

        public static void Cleanup()
        {
        }
    }
}
