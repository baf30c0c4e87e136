/*
 * Reads all stored Track entities asynchronously through a new ApplicationDbContext created on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Infrastructure.Repository
{
    using Domain.Entities;
    using System.Data.Entity;
    using System.Linq;

    public class RepositoryTrack : IRepositoryTrack
    {
        public async Task<List<Track>> GetAllTrack()
        {
            var context = new ApplicationDbContext();
            // Runs the query and loads every row into memory; an empty table gives an empty list.
            return await context.Tracks.ToListAsync();

        }
    }
}
