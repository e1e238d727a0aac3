using Insite.Core.Interfaces.Dependency;
using Insite.Core.Providers;
using System.Diagnostics.CodeAnalysis;

namespace CalraRix.Web.Helpers
{
    [ExcludeFromCodeCoverage]
    public class DefaultDebugModeProvider : IDebugModeProvider, IDependency
    {
        public DefaultDebugModeProvider()
        {
#if DEBUG
            IsPreprocessorDebugEnabled = true;
#endif
        }

        public bool IsDebugEnabled => IsPreprocessorDebugEnabled;

        private bool IsPreprocessorDebugEnabled { get; }
    }
}
