/*
 * Declares eM3DFormat values, some of which combine the bits of others.
 */
namespace MFORMATSLib
{
    public enum eM3DFormat : int
    {
        eM3D_None = 0,
        eM3D_Auto = 1,
        eM3D_SideBySide = 0x200,
        eM3D_TopAndBottom = 0x400,
        eM3D_Tile = 0x800,
        eM3D_FullFlag = 0x1000,
        /// <summary>
        /// FullFlag plus SideBySide: 0x1000 | 0x200 = 0x1200; FullTopAndBottom likewise uses 0x400.
        /// </summary>
        eM3D_FullSideBySide = 0x1200,
        eM3D_FullTopAndBottom = 0x1400,
    }
}
