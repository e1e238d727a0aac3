// Stand-in for Microsoft.Web.Administration, IIS's configuration API (IIS is a host this machine
// lacks): only the members that the installer calls. Sites and pools are kept in memory for the
// life of the process, so there is nothing for CommitChanges to write.
using System;
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode
    {
        Integrated,
        Classic
    }

    public class ServerManager : IDisposable
    {
        private static readonly SiteCollection AllSites = new SiteCollection();
        private static readonly ApplicationPoolCollection AllApplicationPools = new ApplicationPoolCollection();

        public SiteCollection Sites => AllSites;

        public ApplicationPoolCollection ApplicationPools => AllApplicationPools;

        public void CommitChanges()
        {
        }

        public void Dispose()
        {
        }
    }

    public class SiteCollection : List<Site>
    {
        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            var site = new Site { Name = name };
            site.Bindings.Add(new Binding { BindingInformation = bindingInformation });
            site.Applications["/"] = new SiteApplication();
            Add(site);
            return site;
        }
    }

    public class Site
    {
        public string Name { get; set; }

        public List<Binding> Bindings { get; } = new List<Binding>();

        public Dictionary<string, SiteApplication> Applications { get; } = new Dictionary<string, SiteApplication>();
    }

    public class Binding
    {
        public string BindingInformation { get; set; }
    }

    public class SiteApplication
    {
        public string ApplicationPoolName { get; set; }
    }

    public class ApplicationPoolCollection : List<ApplicationPool>
    {
        public ApplicationPool Add(string name)
        {
            var applicationPool = new ApplicationPool { Name = name };
            Add(applicationPool);
            return applicationPool;
        }
    }

    public class ApplicationPool
    {
        public string Name { get; set; }

        public string ManagedRuntimeVersion { get; set; }

        public ManagedPipelineMode ManagedPipelineMode { get; set; }
    }
}
