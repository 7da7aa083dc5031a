/*
 * Sets or clears a project's status line, which is the warning flag, the info flag and the text,
 * all three at once; a null project is ignored.
 */
namespace Build.Common
{
    using Build.Common.PropertyClasses.Project;

    public class HelperForStatusLine
    {
        public static void ResetStatusLine(ProjectContainer projectSelection)
        {
            if (projectSelection != null)
            {
                // Same end state as SetStatusLine(project, false, false, "").
                projectSelection.IsWarning = false;
                projectSelection.IsInfo = false;
                projectSelection.StatusText = "";
            }
        }

        public static void SetStatusLine(ProjectContainer projectSelection, bool isWarning, bool isInfo,
            string statusText)
        {
            if (projectSelection != null)
            {
                projectSelection.IsWarning = isWarning;
                projectSelection.IsInfo = isInfo;
                projectSelection.StatusText = statusText;
            }
        }
    }
}
