/*
 * Plain serializable record of the project's current selections. GlobalParameters reads its aux
 * and buffer names to build solutions, its LED mode strings to pick reference values, and its chip
 * defaults for the complementary DNA samples.
 */
using System;
using Build.Common.Device;
using DbsSoftwareUpdate;
using Delimon.Win32.IO;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Parameters
{
        [Serializable]
        public class ProjectSettings
        {
                /// <summary>
                /// Selected Aux
                /// </summary>
                public string SelectedAux;
                /// <summary>
                /// Selected Buffer
                /// </summary>
                public BufferClass SelectedBuffer = new BufferClass();
                public Chip SelectedChip = new Chip();
                public string SelectRedLedMode;
                public string SelectGreenLedMode;
                public SwitchSenseDevice SelectedDevice;
                public bool IsDRX2;
                public bool IsOnlySyringePump;
        }
}
