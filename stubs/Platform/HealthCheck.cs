// Stand-in for the commerce platform (a host program that is not here): its health check, which
// QuickPing.aspx runs.
using System.Threading;
using System.Threading.Tasks;
using Insite.Core.Interfaces.Dependency;

namespace Insite.Core.HealthCheck
{
    public class HealthCheckResults
    {
        public bool IsHealthy { get; set; }

        public string Message { get; set; }
    }

    public interface IHealthCheckManager
    {
        Task<HealthCheckResults> CheckHealth(CancellationToken cancellationToken);
    }

    /// <summary>The stand-in has no services to check: it answers healthy unless the time ran out.</summary>
    public class HealthCheckManager : IHealthCheckManager, IDependency
    {
        public Task<HealthCheckResults> CheckHealth(CancellationToken cancellationToken)
        {
            var healthy = !cancellationToken.IsCancellationRequested;
            return Task.FromResult(new HealthCheckResults
            {
                IsHealthy = healthy,
                Message = healthy ? "Platform stand-in is up." : "The health check was cancelled."
            });
        }
    }
}
