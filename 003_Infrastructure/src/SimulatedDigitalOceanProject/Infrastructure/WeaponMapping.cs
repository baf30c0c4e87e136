/*
 * Converts weapons between WeaponRequest, the Weapon entity and WeaponResponse. It copies the
 * name, range, radius, elements, durability, attack and friendly-fire fields one by one. The list
 * method applies the single conversion lazily.
 */
using Drill;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Domain.Weapon;
using System.Collections.Generic;
using System.Linq;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class WeaponMapping : I_WeaponMapping
    {
        /// <summary>
        /// request.elements must be non-null because ToList throws on a null source.
        /// </summary>
        public Domain.Weapon.Weapon ToWeaponEntity(WeaponRequest request)
        {
            return new Domain.Weapon.Weapon
            {
                name = request.name,
                range = request.range,
                radius = request.radius,
                elements = request.elements.ToList(),
                reduceDurabilityPercentage = request.reduceDurabilityPercentage,
                attackSpeed = request.attackSpeed,
                attackDamage = request.attackDamage,
                canReceiveFriendlyFire = request.canReceiveFriendlyFire
            };
        }
        public WeaponResponse WeaponDomainToDto(Domain.Weapon.Weapon weapon)
        {
            if (weapon is null) return null;
            // elements is assigned as is rather than through ToList, unlike in ToWeaponEntity, so
            // a null elements on the entity does not throw here.
            return new WeaponResponse
            {
                name = weapon.name,
                range = weapon.range,
                radius = weapon.radius,
                elements = weapon.elements,
                reduceDurabilityPercentage = weapon.reduceDurabilityPercentage,
                attackSpeed = weapon.attackSpeed,
                attackDamage = weapon.attackDamage,
                canReceiveFriendlyFire = weapon.canReceiveFriendlyFire
            };
        }
        public IEnumerable<WeaponResponse> WeaponListDomainToDto(List<Domain.Weapon.Weapon> weapons)
        {
            // A null element in the list maps to null through the check in WeaponDomainToDto.
            return weapons.Select(singleWeapon => WeaponDomainToDto(singleWeapon));
        }
    }
}
