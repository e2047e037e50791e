/*
 * The five output volumes of the aiming rules, most negative first (they index the AimingX sets),
 * and the membership-function shapes.
 */
namespace pritatia.FuzzyLogic
{
    public enum Volumes { FarLeft, Left, Middle, Right, FarRight }

    public enum Shape { Triangle, Trapezoid }
}
