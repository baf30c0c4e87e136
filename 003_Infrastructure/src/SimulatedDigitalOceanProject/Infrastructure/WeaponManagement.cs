/*
 * Stores and reads weapons through WeaponDbContext, with I_WeaponMapping converting between
 * WeaponRequest, the Weapon entity and WeaponResponse. Every operation locates weapons by name.
 */
using Drill;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Domain.Weapon;
using SimulatedDigitalOceanProject.Infrastructure.Weapon;
using System.Collections.Generic;
using System.Linq;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class WeaponManagement : I_WeaponManagement
    {

        private readonly WeaponDbContext dbContext;
        private readonly I_WeaponMapping mapper;
        public WeaponManagement(WeaponDbContext dbContext, I_WeaponMapping mapper)
        {
            this.dbContext = dbContext;
            this.mapper = mapper;
        }

        /// <summary>
        /// Upsert by name. If the name exists, the mapped entity is attached as Modified, so
        /// SaveChanges overwrites every column; otherwise it is inserted. isCreated is true either
        /// way.
        /// </summary>
        public WeaponResponse CreateWeapon(WeaponRequest request)
        {
            Domain.Weapon.Weapon weapon = mapper.ToWeaponEntity(request);
            if (dbContext.Weapons.Any(c => c.name == request.name))
            {
                dbContext.Weapons.Attach(weapon);
                dbContext.Entry(weapon).State = System.Data.Entity.EntityState.Modified;
            }
            else
                dbContext.Weapons.Add(weapon);

            dbContext.SaveChanges();
            return new WeaponResponse { name = request.name, isCreated = true };
        }

        public void DeleteWeapon(string weaponName)
        {
            // Single throws InvalidOperationException for zero or several matches, so a missing
            // name fails before Remove is called.
            Domain.Weapon.Weapon weapon = dbContext.Weapons.Single(c => c.name == weaponName);
            dbContext.Weapons.Remove(weapon);
            dbContext.SaveChanges();
        }

        public IEnumerable<WeaponResponse> GetAllWeapons()
        {
            return mapper.WeaponListDomainToDto(dbContext.Weapons.ToList());
        }

        public WeaponResponse GetByName(string weaponName)
        {
            // Follows the same Single rule as delete; the mapper converts the one weapon found.
            return mapper.WeaponDomainToDto(dbContext.Weapons.Single(c => c.name == weaponName));
        }
    }
}
