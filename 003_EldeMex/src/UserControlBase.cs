namespace EldeMex
{
    using System.Windows.Controls;

    /// <summary>
    /// Represents a web page in the installer.
    /// </summary>
    public abstract class UserControlBase : UserControl
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UserControlBase"/> class.
        /// </summary>
        /// <param name="mainWindow">The MainWindow.</param>
        protected UserControlBase(MainWindow mainWindow)
        {
            // Pages are rebuilt on every navigation, so all wizard state lives in the shared
            // MainWindow's InstallContext rather than in the page.
            this.MainWindow = mainWindow;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the text to show on the next button for this user control.
        /// </summary>
        public virtual string NextText
        {
            get
            {
                return "Next";
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the mainWindow for the installer.
        /// </summary>
        protected readonly MainWindow MainWindow;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns a value indicating whether the next button is enabled.
        /// </summary>
        /// <returns>True if the next button is enabled.</returns>
        public virtual bool CanUseNextButton()
        {
            // Next is enabled by default. A page overrides this to disable it.
            return true;
        }

        /// <summary>
        /// Returns the next UserControl to display.
        /// </summary>
        /// <returns>
        /// The next UserControl to display.
        /// </returns>
        public abstract UserControlBase GetNextPage();

        /// <summary>
        /// Returns a value indicating whether the current UserControl form is valid.
        /// </summary>
        /// <returns>
        /// A value indicating whether the current UserControl form is valid.
        /// </returns>
        public abstract bool IsValid();

        /// <summary>
        /// Returns the page for Back. Null means there is no previous page, as on Welcome.
        /// </summary>
        public abstract UserControlBase GetPrevPage();
        #endregion
    }
}
