/*
 * The base kinds run from Standard (0) to Subitem (11), and the rest are aliases. ItemByWeight,
 * Weighted, weighed_item and Weighing all equal Weight.
 */
namespace Selroro.Server.Domain.Types
{
    public enum ItemType
    {
        Standard,
        PARENT,
        VARIANT,
        Modifier,
        Combo,
        ComboMenu,
        PACKAGE,
        Meal,
        SERVICE,
        Revenue,
        Weight,
        Subitem,
        Variant = VARIANT,
        combo = Combo,
        Package = PACKAGE,
        Service = SERVICE,
        ItemByWeight = Weight,
        Weighted = Weight,
        weighed_item = Weight,
        Weighing = Weight
    }
}
