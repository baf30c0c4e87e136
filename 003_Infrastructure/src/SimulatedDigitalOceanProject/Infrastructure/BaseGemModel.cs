/*
 * Builds a GemResponse straight from a GemRequest, without creating an entity or touching the
 * database. It sits on the DbAccess base, which the constructor simply invokes.
 */
using Drill;
using JET.EntityFrameworkProvider;
using SimulatedDigitalOceanProject.Controller;
using SimulatedDigitalOceanProject.Core;
using System.Linq;

namespace SimulatedDigitalOceanProject.Infrastructure
{
    [Drillable]
    public class BaseGemModel : DbAccess
    {
        public BaseGemModel() : base()
        {

        }

        /// <summary>
        /// Echoes the request's fields back as a response. elements is copied with ToList, so it
        /// must not be null. IncreaseAttackSpeedPercentage feeds the lower-case response field.
        /// </summary>
        public GemResponse generateResonse(GemRequest gem)
        {
            return new GemResponse()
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

    }

}
