using System;

namespace Garlalor.Plugins.Unreal.Importers
{
    /// <summary>
    /// Defines the types of the importing pins.
    /// </summary>
    public enum UnrealPinType
    {
        /// <summary>
        /// The numeric values are explicit, so keep each one fixed when adding or reordering
        /// members.
        /// </summary>
        Video = 0,
        Bool = 1,
        Trigger = 2,
        Int = 3,
        Scalar = 4,
        Vector = 5,
        Color = 6,
        Transformation = 7,
        String = 8
    }
}
