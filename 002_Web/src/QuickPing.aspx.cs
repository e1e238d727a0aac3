/*
 * On page load, an async page task runs the health-check manager and stores its results in
 * HealthCheckResults.
 */
using System;
using System.Threading;
using System.Web.UI;
using Insite.Common.Dependencies;
using Insite.Core.HealthCheck;

public partial class QuickPing : Page
{
    protected HealthCheckResults HealthCheckResults { get; set; }

    protected void Page_Load(object sender, EventArgs e)
    {
        RegisterAsyncTask(new PageAsyncTask(async () =>
        {
            var timeOutSource = new CancellationTokenSource(TimeSpan.FromSeconds(3));
            // The linked token is cancelled when any source fires: the 3-second limit, the request
            // timeout, or a client disconnect.
            var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
                timeOutSource.Token,
                Context.Request.TimedOutToken,
                Context.Response.ClientDisconnectedToken);
            HealthCheckResults = await DependencyLocator.Current.GetInstance<IHealthCheckManager>().CheckHealth(cancellationTokenSource.Token);
        }));
    }
}
