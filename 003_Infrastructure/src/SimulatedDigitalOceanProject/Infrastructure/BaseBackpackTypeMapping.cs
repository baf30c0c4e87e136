/*
 * Converts base backpack types between BaseBackpackTypeRequest, the domain BaseBackpackType entity
 * and BaseBackpackTypeResponse, copying each scalar field by name. The list method reuses the
 * single-entity conversion. BaseBackpackType calls ToBackpackEntity before saving, and calls the
 * list conversion when reading all types.
 */
using System.Collections.Generic;
using System.Linq;
using Drill;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Domain;
using SimulatedDigitalOceanProject.Domain.BackpackType;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class BaseBackpackTypeMapping : I_BaseBackpackTypeMapping
    {

        /// <summary>
        /// No collections are copied here, unlike the backpack and gem mappings. The only failing
        /// input is a null request, which throws NullReferenceException on the first field read.
        /// </summary>
        public Domain.BackpackType.BaseBackpackType ToBackpackEntity(BaseBackpackTypeRequest request)
        {
            return new Domain.BackpackType.BaseBackpackType
            {
                type = request.type,
                baseAttackDamage = request.baseAttackDamage,
                increaseAttackDamagePercentage = request.increaseAttackDamagePercentage,
                baseAttackSpeed = request.baseAttackSpeed,
                IncreaseAttackSpeedPercentage = request.IncreaseAttackSpeedPercentage,
                baseRadius = request.baseRadius,
                increaseRadiusPercentage = request.increaseRadiusPercentage,
                baseReduceTakenDamage = request.baseReduceTakenDamage,
                increaseTakenDamagePercentage = request.increaseTakenDamagePercentage,
                baseAttackRange = request.baseAttackRange,
                increaseAttackRangePercentage = request.increaseAttackRangePercentage,
                baseHealth = request.baseHealth,
                increaseHealthPercentage = request.increaseHealthPercentage,
                reduceDurabilityPercentage = request.reduceDurabilityPercentage,
                hasNotFriendlyFire = request.hasNotFriendlyFire,
                baseSlots = request.baseSlots,
                hasInfiniteSlots = request.hasInfiniteSlots
            };
        }

        /// <summary>
        /// Named after the type it returns. A null entity yields null, so callers of the list
        /// method can receive null entries. Otherwise every scalar property below, including the
        /// durability, health and slot fields, is copied unchanged.
        /// </summary>
        public BaseBackpackTypeResponse BaseBackpackTypeResponse(Domain.BackpackType.BaseBackpackType backpack)
        {
            if (backpack is null) return null;
            return new BaseBackpackTypeResponse
            {
                type = backpack.type,
                baseAttackDamage = backpack.baseAttackDamage,
                increaseAttackDamagePercentage = backpack.increaseAttackDamagePercentage,
                baseAttackSpeed = backpack.baseAttackSpeed,
                IncreaseAttackSpeedPercentage = backpack.IncreaseAttackSpeedPercentage,
                baseRadius = backpack.baseRadius,
                increaseRadiusPercentage = backpack.increaseRadiusPercentage,
                baseReduceTakenDamage = backpack.baseReduceTakenDamage,
                increaseTakenDamagePercentage = backpack.increaseTakenDamagePercentage,
                baseAttackRange = backpack.baseAttackRange,
                increaseAttackRangePercentage = backpack.increaseAttackRangePercentage,
                baseHealth = backpack.baseHealth,
                increaseHealthPercentage = backpack.increaseHealthPercentage,
                reduceDurabilityPercentage = backpack.reduceDurabilityPercentage,
                hasNotFriendlyFire = backpack.hasNotFriendlyFire,
                baseSlots = backpack.baseSlots,
                hasInfiniteSlots = backpack.hasInfiniteSlots
            };
        }

        /// <summary>
        /// Deferred Select: each enumeration of the result runs the per-entity mapping again over
        /// the given list. Changes made to that list before enumeration therefore show up in the
        /// output.
        /// </summary>
        public IEnumerable<BaseBackpackTypeResponse> BaseBackpackTypeListDomainToDto(List<Domain.BackpackType.BaseBackpackType> backpacks)
        {
            return backpacks.Select(singleBaseBackpack => BaseBackpackTypeResponse(singleBaseBackpack));
        }
    }
}
