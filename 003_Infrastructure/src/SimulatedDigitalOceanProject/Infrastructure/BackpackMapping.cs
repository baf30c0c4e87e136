/*
 * Copies backpack fields one by one between the controller's Request, the Backpack domain entity
 * and BackpackResponse. The list method applies the single-entity mapping to each element. Adding
 * a field therefore means updating both of the conversions here.
 */
using System.Collections.Generic;
using System.Linq;
using Drill;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Domain.Backpack;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class BackpackMapping: I_BackpackMapping
    {
        /// <summary>
        /// Builds an entity from a request. gems and elements pass through ToList, which throws
        /// ArgumentNullException if either is null, so callers must send both collections, even
        /// when they are empty.
        /// </summary>
        public Domain.Backpack.Backpack ToBackpackEntity(Request request)
        {
            return new Domain.Backpack.Backpack 
            {
                id = request.id,
                baseSlots = request.baseSlots,
                gems = request.gems.ToList(),
                hasInfiniteSlots = request.hasInfiniteSlots,
                baseAttackDamage = request.baseAttackDamage,
                baseAttackSpeed = request.baseAttackSpeed,
                baseAttackRange = request.baseAttackRange,
                baseRadius = request.baseRadius,
                increaseAttackDamagePercentage = request.increaseAttackDamagePercentage,
                IncreaseAttackSpeedPercentage = request.IncreaseAttackSpeedPercentage,
                increaseAttackRangePercentage =request.increaseAttackRangePercentage,
                increaseRadiusPercentage = request.increaseRadiusPercentage,
                increaseHealthPercentage = request.increaseHealthPercentage,
                reduceTakenDamagePercentage = request.reduceTakenDamagePercentage,
                hasNotFriendlyFire = request.hasNotFriendlyFire,
                rareLevel = request.rareLevel,
                elements = request.elements.ToList()
            };
        }
        public BackpackResponse BackpackDomainToDto(Domain.Backpack.Backpack backpack)
        {
            // A null entity gives a null response instead of an exception. A non-null entity still
            // needs non-null gems and elements for the ToList calls below.
            if (backpack is null) return null;
            return new BackpackResponse
            {
                id = backpack.id,
                baseSlots = backpack.baseSlots,
                gems = backpack.gems.ToList(),
                hasInfiniteSlots = backpack.hasInfiniteSlots,
                baseAttackDamage = backpack.baseAttackDamage,
                baseAttackSpeed = backpack.baseAttackSpeed,
                baseAttackRange = backpack.baseAttackRange,
                baseRadius = backpack.baseRadius,
                increaseAttackDamagePercentage = backpack.increaseAttackDamagePercentage,
                IncreaseAttackSpeedPercentage = backpack.IncreaseAttackSpeedPercentage,
                increaseAttackRangePercentage = backpack.increaseAttackRangePercentage,
                increaseRadiusPercentage = backpack.increaseRadiusPercentage,
                increaseHealthPercentage = backpack.increaseHealthPercentage,
                reduceTakenDamagePercentage = backpack.reduceTakenDamagePercentage,
                hasNotFriendlyFire = backpack.hasNotFriendlyFire,
                rareLevel = backpack.rareLevel,
                elements = backpack.elements.ToList()
            };
        }
        /// <summary>
        /// Returns a lazy Select, so the mapping runs each time the result is enumerated, not here.
        /// A null element in the list maps to a null response rather than throwing.
        /// </summary>
        public IEnumerable<BackpackResponse> BackpackListDomainToDto(List<Domain.Backpack.Backpack> backpacks)
        {
            return backpacks.Select(singleBackpack => BackpackDomainToDto(singleBackpack));
        }
    }
}
