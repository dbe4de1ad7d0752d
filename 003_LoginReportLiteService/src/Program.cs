/*
 * Entry point for the service host: it passes a single LoginReportService to ServiceBase.Run,
 * which blocks until the service stops.
 */
using System.ServiceProcess;

namespace LoginReportLiteService
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new LoginReportService() });
        }
    }
}
