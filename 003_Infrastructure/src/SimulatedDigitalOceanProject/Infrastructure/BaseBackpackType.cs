/*
 * Stores and reads base backpack types through BaseBackpackTypeDbContext, with
 * I_BaseBackpackTypeMapping converting requests to entities and entities to responses. Records are
 * identified by their type string, which both creation and deletion match on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drill;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Domain.BackpackType.Exceptions;
using SimulatedDigitalOceanProject.Infrastructure.BackpackType;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class BaseBackpackType : I_BaseBackpackTypeManagement
    {

        private readonly BaseBackpackTypeDbContext dbContext;
        private readonly I_BaseBackpackTypeMapping mapper;
        public BaseBackpackType(BaseBackpackTypeDbContext dbContext, I_BaseBackpackTypeMapping mapper)
        {
            this.dbContext = dbContext;
            this.mapper = mapper;
        }

        public BaseBackpackTypeResponse CreateBaseBackpackType(BaseBackpackTypeRequest request)
        {
            Domain.BackpackType.BaseBackpackType baseBackpackType = mapper.ToBackpackEntity(request);
            // An existing type is never overwritten. A match raises
            // BaseBackpackTypeAleardyExistsException before anything is added or saved, unlike the
            // upsert paths for backpacks, gems and weapons.
            if(dbContext.BaseBackpackTypes.Any(c => c.type == request.type))
            {
                throw new BaseBackpackTypeAleardyExistsException();
            }
            else
                dbContext.BaseBackpackTypes.Add(baseBackpackType);

            dbContext.SaveChanges();
            return new BaseBackpackTypeResponse { type = request.type, isCreated = true };
        }

        public void DeleteBaseBackpackType(string type)
        {
            // Single throws when no row, or several rows, have this type, leaving the table
            // untouched.
            Domain.BackpackType.BaseBackpackType baseBackpack = dbContext.BaseBackpackTypes.Single(c => c.type == type);
            dbContext.BaseBackpackTypes.Remove(baseBackpack);
            dbContext.SaveChanges();
        }

        public IEnumerable<BaseBackpackTypeResponse> GetAllBaseBackpackTypes()
        {
            // ToList loads every row before mapping. The mapper returns a lazy sequence over that
            // in-memory list.
            return mapper.BaseBackpackTypeListDomainToDto(dbContext.BaseBackpackTypes.ToList());
        }
    }
}
