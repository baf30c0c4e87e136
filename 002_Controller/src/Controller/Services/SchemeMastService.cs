using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public class SchemeMastService
    {
        private readonly ISchemeMastRepository schemeMastRepository;
    }
}
