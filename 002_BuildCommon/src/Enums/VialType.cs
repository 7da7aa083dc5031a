/*
 * Lists vial roles as an enum numbered from zero in declaration order, so None is zero and the
 * default value.
 */
using System;

namespace Build.Common.Enums
{
    public enum VialType
    {
        /// <summary>
        /// Inserting a member here renumbers every later member.
        /// </summary>
        None,
        Buffer,
        Analyte,
        Regeneration,
        Ligand,
        Waste,
        H2O,
        Passivation,
        Other,
        Dna,
        Enzyme,
        Library,
        Dummy,
        ProteinH,
        DefaultRegeneration,
        Reagent,
        BIOSENSORVIAL,
        Standard,
        Injection,
        Dilution,
        Wash,
        User,
        Reference,
        Sample,
        Instrument,
        LigandMix,
        TitrantMix,
        Unknown,
        Regular,
        Biomolecule,
        Residual,
        Clean,
        Table,
        HSBuffer,
        Biomolecule2,
        Conjugate,
        Sizing,
        Pos,
        Neg,
        FreeDye,
        /// <summary>
        /// NTC is the last member and has the value 40.
        /// </summary>
        NTC
    }
}
