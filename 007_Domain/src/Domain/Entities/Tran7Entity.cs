/*
 * Holds a single slip number in a private int field.
 */
namespace Domain.Entities
{
    public class Tran7Entity
    {
        private int SLIPNO;
    }
}
