/*
 * Holds the ISchemeMastRepository that the service works through, fixed once constructed.
 */
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class SchemeMastService
    {
        private readonly ISchemeMastRepository schemeMastRepository;
    }
}
