/*
 * Persists backpacks through BackpackDbContext and converts between request, entity and response
 * shapes with the injected I_BackpackMapping. Writes first map a Request to an entity, then insert
 * or update it and call SaveChanges at once. Reads load entities with ToList or Single and hand
 * them to the mapper. Lookups and deletes key on the integer id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drill;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Domain.Backpack;
using SimulatedDigitalOceanProject.Domain.Backpack.Contexts;
using SimulatedDigitalOceanProject.Domain.Backpack.Exceptions;
using SimulatedDigitalOceanProject.Infrastructure.Backpack;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class BackpackAdapter : I_BackpackManagement
    {
        private readonly BackpackDbContext dbContext;
        private readonly I_BackpackMapping mapper;

        public BackpackAdapter(BackpackDbContext dbContext, I_BackpackMapping mapper)
        {
            this.dbContext = dbContext;
            this.mapper = mapper;
        }

        /// <summary>
        /// Works as an upsert keyed on id. If the id already exists, the new entity is attached and
        /// marked Modified, so SaveChanges updates that row; otherwise the entity is inserted.
        /// isCreated is true in both cases.
        /// </summary>
        public Response CreateBackpack(Request request)
        {
            Domain.Backpack.Backpack backpack = mapper.ToBackpackEntity(request);
            if (dbContext.Backpacks.Any(c => c.id == request.id))
            {
                dbContext.Backpacks.Attach(backpack);
                dbContext.Entry(backpack).State = System.Data.Entity.EntityState.Modified;
            }
            else
                dbContext.Backpacks.Add(backpack);

            dbContext.SaveChanges();
            return new Response { id = request.id, isCreated = true };
        }

        public void DeleteBackpack(int backpackId)
        {
            // Single throws InvalidOperationException when no backpack, or more than one, has this
            // id, so nothing is removed then.
            Domain.Backpack.Backpack backpack = dbContext.Backpacks.Single(c => c.id == backpackId);
            dbContext.Backpacks.Remove(backpack);
            dbContext.SaveChanges();
        }

        public IEnumerable<BackpackResponse> GetAllBackpacks()
        {
            return mapper.BackpackListDomainToDto(dbContext.Backpacks.ToList());
        }

        public BackpackResponse GetById(int backpackId)
        {
            return mapper.BackpackDomainToDto(dbContext.Backpacks.Single(c => c.id == backpackId));
        }
    }
}
