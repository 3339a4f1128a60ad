/*
 * Wires the add-in's user interface to licensing. A view factory builds wait, about and register
 * forms on demand. Each form that needs licensing, and the application controller, gets a
 * licensing controller built from a UTC clock, the product version, registry storage and an
 * embedded public key.
 */
using Addin.Logic;
using Addin.Logic.Views;
using Addin.UI.Forms;
using Licensing;
using Licensing.Core;

namespace Addin.UI
{
    public sealed class PrirovanAddinHelper
    {
        private const string PUBLIC_KEY_FILE_NAME = "Addin.UI.PublicKey.xml";

        public IViewFactory GetViewFactory()
        {
            return new ViewFactory(
                new CreateWaitViewDelegate(() => new WaitForm()),
                new CreateAboutView(() => new AboutForm(this.GetLicensingController())),
                new CreateRegisterView(() => new RegisterForm(this.GetLicensingController()))
            );
        }

        /// <summary>
        /// Builds a new facade on every call and rereads the embedded key each time, so the about
        /// form, the register form and the application controller each hold their own instance.
        /// </summary>
        private ILicensingController GetLicensingController()
        {
            string publicKeyContent = ResourceHelper.GetResourceText(PrirovanAddinHelper.PUBLIC_KEY_FILE_NAME, typeof(ResourceHelper).Assembly);

            LicensingFacade licensingFacade = new LicensingConfigurator().CreateLicensingFacade(
                new DateProvider(),
                new SoftwareVersionProvider(),
                new RegistryLicenseKeyStorer(),
                publicKeyContent
            );
            return new PrirovanLicensingController(licensingFacade);
        }

        public IApplicationController GetApplicationController(IApplicationWrapper application, Win32CachingWindowGetter helper)
        {
            return new ApplicationController(application, GetViewFactory(), GetLicensingController(), helper);
        }
    }
}
