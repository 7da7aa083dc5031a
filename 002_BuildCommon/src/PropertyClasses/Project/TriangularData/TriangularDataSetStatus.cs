/*
 * Serializable status values; Last is set to zero, and the others follow as 1 to 3.
 */
using System;

namespace Build.Common.PropertyClasses.Project.TriangularData
{
    [Serializable]
    public enum TriangularDataSetStatus
    {
        Last = 0,
        Previous,
        Auto,
        Manual
    }
}
