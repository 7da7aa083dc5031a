using Build.Common.PropertyClasses;
using System.Linq;

namespace Build.ViewModel.Commands.Assays
{
    public class HelperForAssayName
    {
        public static string GenerateNameNumberIfAlreadyExists(string name)
        {
            var nameText = GetNameText(name);
            var nameNumber = GetNameNumber(name);
            var assaysWithSameNameText = MainViewModel.VMProject.ProjectSelection.AssayCollection.Where(x => GetNameText(x.Name) == nameText).ToList();
            if (assaysWithSameNameText.Any())
            {
                // Find the highest number in a name of assaysWithSameNameText list
                var maxNumber = assaysWithSameNameText.Select(x => GetNameNumber(x.Name)).Max();
                // A new name only takes a number above every existing one, e.g. "Assay 2" against
                // "Assay" and "Assay 3" becomes "Assay 4"; a plain "Assay" counts as 0 and becomes
                // "Assay 1".
                if (maxNumber >= nameNumber) return string.Format("{0} {1}", nameText, maxNumber + 1);
                return string.Format("{0} {1}", nameText, nameNumber);
            }

            // Returned unchanged when no assay shares its text part.
            return name;
        }

        /// <summary>
        /// A key that no channel of the project has: the channel count, or the next number above
        /// it that is free, as an opened project keeps the keys it was saved with.
        /// </summary>
        public static string GenerateChannelKey()
        {
            var key = MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection.Count;
            while (MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection.Any(x => x.Key == key.ToString()))
                key++;
            return key.ToString();
        }
        public static int GetNameNumber(string name)
        {
            var nameArray = name.Split(' ');
            var lastWord = nameArray.Last();
            int nameNumber;
            // A last word that does not parse, or a name with no space, yields 0; a trailing "0"
            // is also treated as no number.
            var result = int.TryParse(lastWord, out nameNumber);
            if (result)
            {
                return nameNumber;
            }

            return 0;
        }

        public static string GetNameText(string name)
        {
            var nameNumber = GetNameNumber(name);
            if (nameNumber == 0)
            {
                return name;
            }

            var nameArray = name.Split(' ');
            // Drops only the last word, so "My Assay 12" gives "My Assay".
            return string.Join(" ", nameArray, 0, nameArray.Count() - 1);
        }
    }
}
