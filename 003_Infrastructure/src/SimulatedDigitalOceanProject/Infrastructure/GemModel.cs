/*
 * Implements I_GemModel over GemDbContext, keying every gem operation on its abbreviation and
 * delegating conversions to I_GemMapping. Create, get-all and get-by-abbreviation are explicit
 * interface implementations, reachable only through an I_GemModel reference. DeleteGem is public.
 */
using Drill;
using JET.EntityFrameworkProvider;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Core;
using SimulatedDigitalOceanProject.Domain;
using SimulatedDigitalOceanProject.Infrastructure.Gem;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Policy;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class GemModel : I_GemModel
    {
        private readonly GemDbContext dbQontext;
        private readonly I_GemMapping mapper;

        public GemModel(GemDbContext dbContext, I_GemMapping mapper)
        {
            this.dbQontext = dbContext;
            this.mapper = mapper;
        }

        public void DeleteGem(string abbreviation)
        {
            Gem.Gem gem = dbQontext.Gems.Single(c => c.abbreviation == abbreviation);
            dbQontext.Gems.Remove(gem);
            dbQontext.SaveChanges();
        }

        /// <summary>
        /// Upsert on abbreviation. If the abbreviation exists, the mapped entity is attached as
        /// Modified, so SaveChanges rewrites the stored row; otherwise the gem is added. The
        /// response carries only the abbreviation and isCreated.
        /// </summary>
        GemResponse I_GemModel.CreateGem(GemRequest request)
        {
            Gem.Gem gem = mapper.ToGemEntity(request);
            if ((dbQontext.Gems.Any(c => c.abbreviation == request.abbreviation)))
            {
                dbQontext.Gems.Attach(gem);
                dbQontext.Entry(gem).State = System.Data.Entity.EntityState.Modified;
            }
            else
                dbQontext.Gems.Add(gem);

            dbQontext.SaveChanges();
            return new GemResponse { abbreviation = request.abbreviation, isCreated = true };
        }

        IEnumerable<GemResponse> I_GemModel.GetAllGems()
        {
            return mapper.GemListDomainToDto(dbQontext.Gems.ToList());
        }

        GemResponse I_GemModel.GetGemByAbbreviation(string abbreviation)
        {
            // Single throws when zero or several gems share the abbreviation; otherwise the mapper
            // builds the response.
            return mapper.GemDomainToDto(dbQontext.Gems.Single(c => c.abbreviation == abbreviation));
        }
    }
}
