/*
 * Gate main-block entity; toggling is inherited unchanged from AbstractMultiBlockEntity.
 */
namespace gates.src.blockentity
{
    public class GateEntity : AbstractMultiBlockEntity
    {
    }
}
