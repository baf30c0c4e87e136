/*
 * Holds the IOpeningRefRepository that the service works through, fixed once constructed.
 */
using Controller.Interfaces;
using Domain.DTOs;

namespace Controller.Services
{
    public partial class OpeningRefService
    {
        private readonly IOpeningRefRepository openingRefRepository;
    }
}
