/*
 * Manages skins through SkinDbContext and I_SkinMapping. Skins are identified by name for
 * creation, lookup and deletion, and by Guid for lookup. Both lookups turn any failure into
 * SkinNotFoundException, and CreateSkin relies on that exception to mean the skin is not present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drill;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Domain;
using SimulatedDigitalOceanProject.Domain.Skin.Contexts;
using SimulatedDigitalOceanProject.Domain.Skin.Exceptions;
using SimulatedDigitalOceanProject.Infrastructure.Skin;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class SkinAdapter : I_SkinManagement
    {
        private readonly SkinDbContext dbContext;
        private readonly I_SkinMapping mapper;

        public SkinAdapter(SkinDbContext dbContext, I_SkinMapping mapper)
        {
            this.dbContext = dbContext;
            this.mapper = mapper;
        }

        public Response CreateSkin(Request request)
        {
            // GetByName serves as the existence check. If it returns, the name is taken and
            // SkinAleardyExistsException is thrown. Only SkinNotFoundException leads to the insert
            // below.
            try
            {
                GetByName(request.name);
                throw new SkinAleardyExistsException();
            }
            catch (SkinNotFoundException)
            {
                Skin skin = mapper.ToSkinEntity(request);
                dbContext.Skins.Add(skin);
                dbContext.SaveChanges();
                return new Response { id = request.Id, isCreated = true };
            }
        }

        public void DeleteSkin(string name)
        {
            Skin skin = dbContext.Skins.Single(c => c.name == name);
            dbContext.Skins.Remove(skin);
            dbContext.SaveChanges();
        }

        public IEnumerable<SkinDomainResponse> GetAllSkins()
        {
            return mapper.SkinListDomainToDto(dbContext.Skins.ToList());
        }

        public SkinResponse GetByName(string skinName)
        {
            // The bare catch turns every failure into SkinNotFoundException: no match, two skins
            // sharing the name, or a database error. CreateSkin treats each of those cases as the
            // name being free to insert.
            try 
            {
                return mapper.SkinDomainToDto(dbContext.Skins.Single(c => c.name == skinName));
            }
            catch
            {
                throw new SkinNotFoundException();
            }
        }

        public SkinResponse GetById(Guid skinId)
        {
            try
            {
                return mapper.SkinDomainToDto(dbContext.Skins.Single(c => c.Id == skinId));
            }
            catch
            {
                throw new SkinNotFoundException();
            }
            
        }
    }
}
