using System.Windows;

namespace EldeMex
{
    /// <summary>
    /// Adds nothing to Application; the first window is set in the markup.
    /// </summary>
    public partial class App : Application
    {
    }
}
