/*
 * Starts the API web host: in the foreground inside Docker or off Windows, and otherwise as a
 * Topshelf Windows service under LocalSystem.
 */
using System;
using Flex.Common.EnvironmentInfo;
using Gurock.SmartInspect;
using Topshelf;

namespace Flex;

public class Program
{
    private const string ServiceDescription = "Flex v2 API Server";
    private const string ServiceDisplayName = "Flex v2";
    private const string ServiceName = "PrilaRio.Flex";

    /// <summary>
    /// Docker and non-Windows run the web host in-process; Windows runs it as a service.
    /// </summary>
    public static void Main(string[] args)
    {
        // Returns after Run, so the service setup below is skipped.
        if (new OsInfo().IsDocker || OsInfo.IsNotWindows)
        {
            new WebHostServiceFactory(args).Run();
            return;
        }

        HostFactory.Run(p =>
        {
            p.Service<WebHostServiceFactory>(s =>
            {
                s.ConstructUsing(_ => new WebHostServiceFactory(args));
                // Topshelf builds one WebHostServiceFactory from the arguments and drives it
                // through StartAsync and Stop.
                s.WhenStarted(x => x.StartAsync());
                s.WhenStopped(x => x.Stop());
            });

            p.RunAsLocalSystem();
            p.SetDescription(ServiceDescription);
            p.SetDisplayName(ServiceDisplayName);
            p.SetServiceName(ServiceName);

            // Host exceptions go to the SmartInspect main session.
            p.OnException(e => SiAuto.Main.LogException(e));
        });
    }
}
