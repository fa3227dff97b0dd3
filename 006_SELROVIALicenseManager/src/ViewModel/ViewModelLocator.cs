using GalaSoft.MvvmLight.Ioc;

namespace SELROVIA.License.Manager.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public static class ViewModelLocator
    {
        static ViewModelLocator()
        {

            // This runs once per process. GetInstance then returns the same cached instance each
            // time, so every window shares one view model per type.
            SimpleIoc.Default.Register<LicenceRegistrationViewModel>();
            SimpleIoc.Default.Register<HelpMeViewModel>();
        }

        /// <summary>
        /// Gets the licence registration.
        /// </summary>
        public static LicenceRegistrationViewModel LicenceRegistration => SimpleIoc.Default.GetInstance<LicenceRegistrationViewModel>();

        /// <summary>
        /// Gets the help me.
        /// </summary>
        public static HelpMeViewModel HelpMe => SimpleIoc.Default.GetInstance<HelpMeViewModel>();

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public static void Cleanup()
        {
            // This resets state without unregistering, so reopening a window reuses the same
            // instances.
            LicenceRegistration.Cleanup();
            HelpMe.Cleanup();
        }
    }
}
