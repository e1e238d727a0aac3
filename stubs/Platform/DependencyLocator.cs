// Stand-in for the commerce platform (a host program that is not here): its dependency lookup,
// written from the site's callers.
using System;
using System.Linq;
using Insite.Core.Interfaces.Dependency;

namespace Insite.Core.Interfaces.Dependency
{
    /// <summary>Marks a class that DependencyLocator hands out for the interfaces it implements.</summary>
    public interface IDependency
    {
    }
}

namespace Insite.Core.Providers
{
    public interface IDebugModeProvider
    {
        bool IsDebugEnabled { get; }
    }
}

namespace Insite.Common.Dependencies
{
    public class DependencyLocator
    {
        public static DependencyLocator Current { get; } = new DependencyLocator();

        /// <summary>
        /// Returns a new instance of the class that implements T and IDependency, looked for in the
        /// loaded assemblies that build on the platform, the site's own before the platform's.
        /// </summary>
        public T GetInstance<T>()
        {
            var platform = typeof(DependencyLocator).Assembly;
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == platform || a.GetReferencedAssemblies().Any(r => r.FullName == platform.FullName))
                .OrderBy(a => a == platform)
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t) && typeof(IDependency).IsAssignableFrom(t));
            if (type == null)
            {
                throw new InvalidOperationException("No dependency implements " + typeof(T).FullName + ".");
            }

            return (T)Activator.CreateInstance(type);
        }
    }
}
