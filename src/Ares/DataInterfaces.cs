/*
 * Interfaces that declare no members, so implementing one adds only the type relationship.
 */
namespace LansaLix.Ares
{
    public interface IEquipmentAttribute
    {
    }

    public interface IEquipmentAttributes
    {
    }

    public interface IEquipmentVisual
    {
    }

    public interface IHasInteractionStates
    {
    }
}
