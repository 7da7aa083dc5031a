/*
 * Fixed display strings for preset interactions. Each string gives a dissociation constant and a
 * binding pair, and one extra entry stands for a custom choice. The numbers are right-aligned to
 * three characters so the "|" lines up in a monospaced font. The arrow characters differ between
 * entries, so text comparisons should use these constants rather than retyped strings.
 */
namespace Build.Common
{
    public static class HelperForPredefinedInteractionParams
    {
        public const string Kd50fM = "Kd =  50 fM | Biotin <-> Streptavidin";
        public const string Kd1pM = "Kd =   1 pM | Adalimumab <–> Human TNF alpha";
        public const string Kd500pM = "Kd = 500 pM | Human carbonic anhydrase 1 <-> Anti-human carbonic anhydrase 1";
        public const string Kd1nM = "Kd =   1 nM | Monoclonal antibody <–> Prostate specific antigen";
        public const string Kd5nM = "Kd =   5 nM | Polymerase 1 <–> DNA";
        public const string Kd25nM = "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2";
        public const string Kd1uM = "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2";
        public const string Kd50uM = "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2";
        public const string Custom = "Custom...";
    }
}
