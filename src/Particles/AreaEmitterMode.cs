/*
 * Two area shapes, circle and rectangle, with fixed integer values.
 */
namespace AAITD.Particles
{
    public enum AreaEmitterMode
    {
        Circle = 0,
        Rectangle = 1,
    }
}
