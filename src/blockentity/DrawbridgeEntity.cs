/*
 * Drawbridge main-block entity; toggling is inherited unchanged from AbstractMultiBlockEntity.
 */
namespace gates.src.blockentity
{
    public class DrawbridgeEntity : AbstractMultiBlockEntity
    {
    }
}
