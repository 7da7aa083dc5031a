using System.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.SampleClasses;


namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    /// <summary>
    /// Base for blocks with ligand changes during script execution
    /// </summary>
    [System.Serializable]
    public abstract class LigandChangerBlock : AnalysisBlock
    {
        /// <summary>
        /// Flag, enables change of ligand for this Block
        /// </summary>
        public bool CanChangeLigand;

        /// <summary>
        /// Add a Ligand to the global ligand lists
        /// </summary>
        /// <param name="targetLigand"></param>
        /// <param name="controlLigand"></param>
        public void AddNewLigand(AssaySample targetLigand, AssaySample controlLigand = null)
        {
            // Without CanChangeLigand this method does nothing; each non-null ligand is appended
            // independently, so a null target still lets the control be added.
            if (CanChangeLigand)
            {
                // A clone is stored so later edits to the block's sample, or renames through
                // ModifyLastLigand, do not touch the caller's object.
                if (targetLigand != null)
                    GlobalParameters.TargetLigandList.Add(targetLigand.Clone() as AssaySample);
                if (controlLigand != null)
                    GlobalParameters.ControlLigandList.Add(controlLigand.Clone() as AssaySample);
            }
        }

        /// <summary>
        /// Add the new ligand Name (for ligand changer blocks)
        /// </summary>
        /// <param name="newTargetLigandName"></param>
        /// <param name="newControlLigandName"></param>
        public void ModifyLastLigand(string newTargetLigandName, string newControlLigandName)
        {
            if (CanChangeLigand)
            {
                // The name is appended to, not replaced, so calling this twice concatenates both
                // suffixes onto the last ligand; empty lists or empty names are skipped.
                if (GlobalParameters.TargetLigandList.Any() && !string.IsNullOrEmpty(newTargetLigandName))
                    GlobalParameters.TargetLigandList.Last().Name += newTargetLigandName;
                if (GlobalParameters.ControlLigandList.Any() && !string.IsNullOrEmpty(newControlLigandName))
                    GlobalParameters.ControlLigandList.Last().Name += newControlLigandName;

            }
        }

        /// <summary>
        /// Reset the global ligand lists to the given ligands
        /// </summary>
        /// <param name="targetLigand"></param>
        /// <param name="controlLigand"></param>
        public void ResetLigand(AssaySample targetLigand, AssaySample controlLigand)
        {
            if (CanChangeLigand)
            {
                // Each list is cleared only when its replacement is given, so passing null for one
                // side keeps that list's whole history.
                if (targetLigand != null)
                {
                    GlobalParameters.TargetLigandList.Clear();
                    GlobalParameters.TargetLigandList.Add(targetLigand.Clone() as AssaySample);
                }
                if (controlLigand != null)
                {
                    GlobalParameters.ControlLigandList.Clear();
                    GlobalParameters.ControlLigandList.Add(controlLigand.Clone() as AssaySample);
                }
            }
        }
    }
}
