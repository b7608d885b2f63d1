/*
 * Holds four optional integer channel values that the constructor sets once and that are read-only
 * afterwards.
 */
namespace Sanderling
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class PyColor
    {
        /// <summary>
        /// A channel may be null, and no range is checked, so any integer is kept as given.
        /// </summary>
        public readonly int? aPercent;
        public readonly int? rPercent;
        public readonly int? gPercent;
        public readonly int? bPercent;

        public PyColor(int? aPercent, int? rPercent, int? gPercent, int? bPercent)
        {
            this.aPercent = aPercent;
            this.rPercent = rPercent;
            this.gPercent = gPercent;
            this.bPercent = bPercent;
        }
    }
}
