/*
 * Copies skin fields between the controller Request, the Skin entity and SkinResponse, and reduces
 * skins to names for listings. These are the I_SkinMapping calls SkinAdapter makes: the entity
 * conversion before inserting, the single DTO conversion for lookups, and the list conversion for
 * GetAllSkins.
 */
using System.Collections.Generic;
using System.Linq;
using Drill;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Domain;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class SkinMapping : I_SkinMapping
    {
        /// <summary>
        /// Id, name and the stat fields are copied as given. elements goes through ToList, so a
        /// null elements collection throws ArgumentNullException before any entity exists.
        /// </summary>
        public Skin ToSkinEntity(Request request)
        {
            return new Skin
            {
                Id = request.Id,
                name = request.name,
                radius = request.radius,
                attackSpeed = request.attackSpeed,
                attackDamage = request.attackDamage,
                range = request.range,
                health = request.health,
                increaseAttackDamagePercentage = request.increaseAttackDamagePercentage,
                increaseAttackSpeedPercentage = request.increaseAttackSpeedPercentage,
                increaseAttackRangePercentage =request.increaseAttackRangePercentage,
                increaseRadiusPercentage = request.increaseRadiusPercentage,
                increaseHealthPercentage = request.increaseHealthPercentage,
                reduceTakenDamagePercentage = request.reduceTakenDamagePercentage,
                reduceDurabilityPercentage = request.reduceDurabilityPercentage,
                hasNotFriendlyFire = request.hasNotFriendlyFire,
                elements = request.elements.ToList()
            };
        }
        public SkinResponse SkinDomainToDto(Skin skin)
        {
            // A null skin gives a null response. A non-null skin still needs non-null elements.
            if (skin is null) return null;
            return new SkinResponse
            {
                Id = skin.Id,
                name = skin.name,
                radius = skin.radius,
                attackSpeed = skin.attackSpeed,
                attackDamage = skin.attackDamage,
                range = skin.range,
                health = skin.health,
                increaseAttackDamagePercentage = skin.increaseAttackDamagePercentage,
                increaseAttackSpeedPercentage = skin.increaseAttackSpeedPercentage,
                increaseAttackRangePercentage = skin.increaseAttackRangePercentage,
                increaseRadiusPercentage = skin.increaseRadiusPercentage,
                increaseHealthPercentage = skin.increaseHealthPercentage,
                reduceTakenDamagePercentage = skin.reduceTakenDamagePercentage,
                reduceDurabilityPercentage = skin.reduceDurabilityPercentage,
                hasNotFriendlyFire = skin.hasNotFriendlyFire,
                elements = skin.elements.ToList()
            };
        }
        /// <summary>
        /// Returns only each skin's name as a SkinDomainResponse, not the full SkinResponse. The
        /// Select is deferred, and a null entry throws NullReferenceException when enumerated,
        /// unlike SkinDomainToDto.
        /// </summary>
        public IEnumerable<SkinDomainResponse> SkinListDomainToDto(List<Skin> skins)
        {
            return skins.Select(singleSkin => new SkinDomainResponse()
            {
                name = singleSkin.name,
            });
        }
    }
}
