/*
 * Shared enums: slider kinds with fixed codes 20 to 22, and an in/out direction.
 */
namespace D500._4
{
    public enum GDSliderType
    {
        GDSLIDER_Gate = 20,
        GDSLIDER_Exp = 21,
        GDSLIDER_Dyn = 22
    }
    public enum InOutType
    {
        In = 0,
        Out = 1,
    }
}
