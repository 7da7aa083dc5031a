/*
 * Supplies fixed lookup data as static members: container types and sample types keyed by id, plus
 * shared Ingredient and Solution instances. Static fields initialise in written order. That order
 * makes the container table exist before the sample table indexes into it, and makes Water exist
 * before the solutions list it as a solvent. Entries across the tables share object references
 * rather than copies, so a change to one shared object is visible wherever it is referenced.
 */
using System.Collections.Generic;
using System.Diagnostics.Tracing;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    /// <summary>
    /// All members are static, and the constructor is empty, so creating an instance adds nothing.
    /// </summary>
    public class DefinedParameters
    {
        public DefinedParameters()
        {
            
        }

        /// <summary>
        /// Each key equals the Id of its value, so a lookup by key and the stored Id agree. Moving
        /// this declaration below SampleTypeList would make the indexing there run against a null
        /// field during type initialisation and fail. Ids 4 and 5 appear in no ContainerPreference
        /// list below, and id 4 has both volumes set to zero.
        /// </summary>
        public static Dictionary<int, ContainerType> ContainerTypeList = new Dictionary<int, ContainerType>()
            {
                { 1, new ContainerType() {Id = 1, Name = "Small Vial", DeadVolume = 15, MaximumVolume = 1300, IsWellplatePart = false}},
                { 2, new ContainerType() {Id = 2, Name = "Large Vial", DeadVolume = 500, MaximumVolume = 10000, IsWellplatePart = false}},
                { 3, new ContainerType() {Id = 3, Name = "96 PCR Plate", DeadVolume = 10, MaximumVolume = 180, IsWellplatePart = true}},
                { 4, new ContainerType() {Id = 4, Name = "96 Microwell Plate", DeadVolume = 0, MaximumVolume = 0, IsWellplatePart = true}},
                { 5, new ContainerType() {Id = 5, Name = "96 Deepwell Plate", DeadVolume = 20, MaximumVolume = 520, IsWellplatePart = true}}
            };

        /// <summary>
        /// Negative ids (Air, Auxiliary Buffer, Running Buffer, Waste) sit beside zero and positive
        /// ids, and the first three get empty preference lists rather than null.
        /// ContainerPreference lists hold the very ContainerType objects from ContainerTypeList, in
        /// the written order. For example, Analyte names id 3 first, then 1, then 2. Ids 1 and 2
        /// share name, group and Order and differ only in that container order, and so do ids 8 and
        /// 9.
        /// </summary>
        public static Dictionary<int, SampleType> SampleTypeList = new Dictionary<int, SampleType>()
        {
            {-1, new SampleType() { Id = -1, Name = "Air", Group = "Air", Order = 0, ContainerPreference = new List<ContainerType>()}},
            {-2, new SampleType() { Id = -2, Name = "Auxiliary Buffer", Group = "aux", Order = 0, ContainerPreference = new List<ContainerType>()}},
            {-3, new SampleType() { Id = -3, Name = "Running Buffer", Group = "Buffer", Order = 0, ContainerPreference = new List<ContainerType>()}},
            {-4, new SampleType() { Id = -4, Name = "Waste", Group = "Waste", Order = 0, ContainerPreference = new List<ContainerType>() {ContainerTypeList[2]}}},
            {  0, new SampleType() { Id =  0, Name = "Water", Group = "Fixed", Order = 0, ContainerPreference = new List<ContainerType>() {ContainerTypeList[2]}}},
            {  1, new SampleType() { Id =  1, Name = "Solution", Group = "Maintenance", Order = 1, ContainerPreference = new List<ContainerType>() {ContainerTypeList[1], ContainerTypeList[2]}}},
            {  2, new SampleType() { Id =  2, Name = "Solution", Group = "Maintenance", Order = 1, ContainerPreference = new List<ContainerType>() {ContainerTypeList[2], ContainerTypeList[1]}}},
            {  3, new SampleType() { Id =  3, Name = "Ligand", Group = "Ligand", Order = 3, ContainerPreference = new List<ContainerType>() {ContainerTypeList[1], ContainerTypeList[3], ContainerTypeList[2]}}},
            {  4, new SampleType() { Id =  4, Name = "Ligand", Group = "DNA", Order = 2, ContainerPreference = new List<ContainerType>() {ContainerTypeList[1], ContainerTypeList[3], ContainerTypeList[2]}}},
            {  5, new SampleType() { Id =  5, Name = "Analyte", Group = "Sample", Order = 5, ContainerPreference = new List<ContainerType>() {ContainerTypeList[3], ContainerTypeList[1], ContainerTypeList[2]}}},
            {  6, new SampleType() { Id =  6, Name = "Blank", Group = "Sample", Order = 5, ContainerPreference = new List<ContainerType>() {ContainerTypeList[3], ContainerTypeList[1], ContainerTypeList[2]}}},
            {  7, new SampleType() { Id =  7, Name = "Capture", Group = "Sample", Order = 5, ContainerPreference = new List<ContainerType>() {ContainerTypeList[1], ContainerTypeList[2], ContainerTypeList[3]}}},
            {  8, new SampleType() { Id =  8, Name = "Solution", Group = "Helper", Order = 4, ContainerPreference = new List<ContainerType>() {ContainerTypeList[1], ContainerTypeList[2], ContainerTypeList[3]}}},
            {  9, new SampleType() { Id =  9, Name = "Solution", Group = "Helper", Order = 4, ContainerPreference = new List<ContainerType>() {ContainerTypeList[2], ContainerTypeList[1], ContainerTypeList[3]}}},
        };

        /// <summary>
        /// readonly fixes only the reference; the Ingredient objects themselves stay mutable.
        /// Because the solutions hold these same instances, a change made through one reference is
        /// seen everywhere. Only the two flags are set here, and both are false for every
        /// ingredient.
        /// </summary>
        public static readonly Ingredient TrisHcl = new Ingredient() { IsElement = false, IsReducingAgent = false };
        public static readonly Ingredient NaCl = new Ingredient() { IsElement = false, IsReducingAgent = false };
        public static readonly Ingredient Tween20 = new Ingredient() { IsElement = false, IsReducingAgent = false };
        public static readonly Ingredient Edta = new Ingredient() { IsElement = false, IsReducingAgent = false };
        public static readonly Ingredient Egta = new Ingredient() { IsElement = false, IsReducingAgent = false };
        public static readonly Ingredient Na2Hpo4 = new Ingredient() {IsElement = false, IsReducingAgent = false};
        public static readonly Ingredient Hepes = new Ingredient() { IsElement = false, IsReducingAgent = false };
        public static readonly Ingredient Passivation = new Ingredient() { IsElement = false, IsReducingAgent = false };
        public static readonly Ingredient Regeneration = new Ingredient() { IsElement = false, IsReducingAgent = false };
        /// <summary>
        /// Must stay above the solutions below, which place this instance in their Solvents lists;
        /// declared later, those lists would hold null.
        /// </summary>
        public static readonly Ingredient Water = new Ingredient() { IsElement = false, IsReducingAgent = false };

        /// <summary>
        /// Each of these twelve solutions gets its own Solvents list holding the shared Water
        /// instance, and none of them sets a Name here.
        /// </summary>
        public static readonly Solution P40 = new Solution() { Solvents = new List<Ingredient>() {Water}, IsBuffered = true, HasReducingAgent = false};
        public static readonly Solution P140 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution PE40 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution PE140 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution T40 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution T140 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution TE40 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution TE140 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution H40 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution H140 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution HE40 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution HE140 = new Solution() { Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        public static readonly Solution PassivationSolution = new Solution() { Name = "Passivation solution", Solvents = new List<Ingredient>() { Water }, IsBuffered = true, HasReducingAgent = false };
        /// <summary>
        /// Unlike the solutions above, the regeneration and water solutions are marked unbuffered.
        /// </summary>
        public static readonly Solution RegenerationSolution = new Solution() { Name = "Regeneration solution", Solvents = new List<Ingredient>() { Water }, IsBuffered = false, HasReducingAgent = false };
        public static readonly Solution WaterSolution = new Solution() { Name = "Water", Solvents = new List<Ingredient>() { Water }, IsBuffered = false, HasReducingAgent = false };

        /// WASTE, AIR and EDTA are for instructions only, there is no formulation behind it
        public static readonly Solution WasteAutosampler  = new Solution() { Name = "Waste" };
        /// <summary>
        /// Both waste entries carry the name Waste, so only reference identity, not Name,
        /// distinguishes autosampler waste from system waste.
        /// </summary>
        public static readonly Solution WasteSystem       = new Solution() { Name = "Waste" };
        public static readonly Solution Air               = new Solution() { Name = "Air" };
        public static readonly Solution EdtaSolution      = new Solution() { Name = "EDTA" };
        /// <summary>
        /// Like the entries just above, only Name is set, leaving Solvents and the flags at
        /// whatever Solution initialises them to.
        /// </summary>
        public static readonly Solution LoadingSolution   = new Solution() { Name = "Loading" };
    }
}
