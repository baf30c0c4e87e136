/*
 * Runs the program as a Windows service with a Worker until the service stops.
 */
using System.ServiceProcess;
using BusyMagicRealProcessor;

static class Program
{
    static void Main()
    {
        ServiceBase.Run(new Worker());
    }
}
