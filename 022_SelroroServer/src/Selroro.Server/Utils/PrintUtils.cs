namespace Selroro.Server.Utils
{
    public static class PrintUtils
    {
        /// <summary>A slip's font size scaled by the shop's font size ratio (0 keeps the size).</summary>
        public static float GetFontSize(int size, decimal ratio)
        {
            return ratio > 0 ? (float)(size * ratio) : size;
        }
    }
}
