using Controller.Interfaces;
using System;

namespace Infrastructure.Repositories.EF
{
    public class FreezingRepository : IFreezingRepository
    {
        /// <summary>
        /// Static readonly with no initializer, so it stays DateTime.MinValue unless a static
        /// constructor sets it.
        /// </summary>
        private static readonly DateTime freezeBaseDate;
    }
}
