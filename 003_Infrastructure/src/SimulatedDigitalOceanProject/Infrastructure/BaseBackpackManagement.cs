/*
 * Empty generic subclass of DbAccess whose parameterless constructor adds nothing beyond the base
 * construction.
 */
using Drill;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Core;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class BaseBackpackManagement<Request, Response, Mapping> : DbAccess
    {
        public BaseBackpackManagement()
        {

        }
    }
}
