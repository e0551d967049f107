/*
 * Groups three enums in the basic controls namespace: icon button styling kinds, an options
 * selector mode of Default or Smart, and a scaling mode of None, Fit or Fill.
 */
using VelbeVik.Utilities;

namespace VelbeVik.Controls.BasicControls
{
    public enum IconButtonKinds
    {
        None,
        White,
        FileIconColor,
        AlwaysRed,
        LightGray,
        Drawer,
        RedButton,
        BlackButton,
        OfferingButton,
        SocialButton,
        FileIconButton
    }

    public enum OptionsSelectorMode
    {
        Default,
        Smart
    }

    public enum ScalingModeKind
    {
        None,
        Fit,
        Fill
    }
}
