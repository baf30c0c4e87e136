/*
 * Converts gems between GemRequest, the Gem entity and GemResponse for the I_GemMapping contract
 * that GemModel calls. Every field is copied by name, and elements is copied into a new list
 * through ToList. The list method maps each entity with the single-entity method.
 */
using Drill;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Domain;
using SimulatedDigitalOceanProject.Infrastructure.Gem;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class BaseGemMapping : I_GemMapping
    {
        /// <summary>
        /// request.elements must be non-null, since ToList throws ArgumentNullException on a null
        /// source. id, name and abbreviation are taken as given, with no checks here.
        /// </summary>
        public Gem.Gem ToGemEntity(GemRequest request)
        {
            return new Gem.Gem
            {
                id = request.id,
                name = request.name,
                abbreviation = request.abbreviation,
                radius = request.radius,
                attackSpeed = request.attackSpeed,
                attackDamage = request.attackDamage,
                range = request.range,
                increaseAttackDamagePercentage = request.increaseAttackDamagePercentage,
                IncreaseAttackSpeedPercentage = request.IncreaseAttackSpeedPercentage,
                increaseAttackRangePercentage = request.increaseAttackRangePercentage,
                reduceTakenDamagePercentage = request.reduceTakenDamagePercentage,
                hasNotFriendlyFire = request.hasNotFriendlyFire,
                rareLevel = request.rareLevel,
                elements = request.elements.ToList()
            };
        }
        public GemResponse GemDomainToDto(Gem.Gem gem)
        {
            if (gem is null) return null;
            // Returns null for a null gem. The entity's IncreaseAttackSpeedPercentage is written
            // to the response's lower-case increaseAttackSpeedPercentage.
            return new GemResponse
            {
                id = gem.id,
                name = gem.name,
                abbreviation = gem.abbreviation,
                radius = gem.radius,
                attackSpeed = gem.attackSpeed,
                attackDamage = gem.attackDamage,
                range = gem.range,
                increaseAttackDamagePercentage = gem.increaseAttackDamagePercentage,
                increaseAttackSpeedPercentage = gem.IncreaseAttackSpeedPercentage,
                increaseAttackRangePercentage = gem.increaseAttackRangePercentage,
                reduceTakenDamagePercentage = gem.reduceTakenDamagePercentage,
                hasNotFriendlyFire = gem.hasNotFriendlyFire,
                rareLevel = gem.rareLevel,
                elements = gem.elements.ToList()

            };
        }
        public IEnumerable<GemResponse> GemListDomainToDto(List<Gem.Gem> gems)
        {
            // Lazy projection: nothing is mapped until the caller enumerates the result.
            return gems.Select(singleGem => GemDomainToDto(singleGem));
        }
    }
}
