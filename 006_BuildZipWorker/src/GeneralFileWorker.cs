/*
 * Reads delimited text tables from an entry inside a zip archive or from a plain file, copying the
 * bytes into memory and passing them to TextToDataSet. It also offers zip content checks, and cell
 * readers that turn missing or non-numeric cells into fixed fallback values.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Build.DataAccessLayer;
using Build.ZipWorker.Interfaces;
using Ionic.Zip;

namespace Build.ZipWorker
{
    public class GeneralFileWorker : IGeneralFileWorker
    {
        /// <summary>
        /// Extracts the first entry whose name contains subFileName anywhere, not only as a suffix;
        /// if none matches, an empty stream is converted.
        /// </summary>
        public DataTable ReadTableFromZip(string filePath, string subFileName, string tableName, string delimiters)
        {
            MemoryStream taskStream = new MemoryStream();
            foreach (ZipEntry entry in ZipFile.Read(filePath))
            {
                if (entry.FileName.Contains(subFileName))
                {
                    entry.Extract(taskStream);
                    break;
                }
            }
            return ReadMemoryStreamToDataTable(tableName, delimiters, taskStream);
        }

        public DataTable ReadTableFromNotZippedFile(string filePath, string tableName, string delimiters)
        {
            MemoryStream taskStream;
            taskStream = new MemoryStream();
            using (FileStream fileStream = File.OpenRead(filePath))
            {
                fileStream.CopyTo(taskStream);
            }
            return ReadMemoryStreamToDataTable(tableName, delimiters, taskStream);
        }

        private DataTable ReadMemoryStreamToDataTable(string tableName, string delimiters, MemoryStream taskStream)
        {
            // DataTableCollection's string indexer gives null when the converted set has no table
            // named tableName.
            return TextToDataSet.Convert(taskStream, tableName, delimiters).Tables[tableName];
        }

        /// <summary>
        /// Searches folderPath and all its subfolders for a .tsk file, then repeats from each
        /// parent upward. It returns the first hit, or null at the root or for a null path; each
        /// parent step searches again the folders already covered.
        /// </summary>
        private string GetNearestParentTskLogForNotZippedFile(string folderPath)
        {
            if (folderPath != null)
            {
                var nearestTskLog = Directory.EnumerateFiles(folderPath, "*.tsk", SearchOption.AllDirectories).ToArray();
                if (nearestTskLog.Any())
                {
                    return nearestTskLog[0];
                }

                DirectoryInfo tskLogParentDirectory = Directory.GetParent(folderPath);

                if (tskLogParentDirectory != null)
                {                   
                    return GetNearestParentTskLogForNotZippedFile(tskLogParentDirectory.FullName);
                }

                return null;
            }
            return null;
        }

        /// <summary>
        /// Returns the name, including any folder prefix, of the first entry containing ".tsk", or
        /// an empty string if there is none.
        /// </summary>
        public string GetTskFileName(string filePath)
        {
            foreach (ZipEntry entry in ZipFile.Read(filePath))
            {
                if (entry.FileName.Contains(".tsk"))
                {
                    return entry.FileName;
                }
            }
            return string.Empty;
        }

        public bool IsFileOfExtensionInsideZip(string zipFilePath, string extension)
        {
            // This is a substring match, so ".tsk" also matches an entry named "a.tsk.bak".
            if (ZipFile.Read(zipFilePath).Any(entry => entry.FileName.Contains(extension)))
            {
                return true;
            }
            return false;
        }

        public string GetStringCellValue(DataTable table, DataRow row, string columTitle)
        {
            // The column check comes first because indexing a DataRow by a missing column throws
            // ArgumentException.
            if (!table.Columns.Contains(columTitle) || row[columTitle].ToString() == "NaN" || DBNull.Value.Equals(row[columTitle]))
            {
                return "";
            }
            return Convert.ToString(row[columTitle]);
        }

        /// <summary>
        /// Reports only whether the column exists; the cell value is not examined.
        /// </summary>
        public bool GetCheckDoubleCellValue(DataTable table, DataRow row, string columTitle)
        {
            var provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            if (!table.Columns.Contains(columTitle))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns -1 for a missing column, DBNull, empty text, "NaN", "Inf" or "-Inf", so a real
        /// -1 cannot be told apart from these. Other values are parsed with "." as the decimal
        /// separator whatever the current culture, e.g. "3.5" gives 3.5.
        /// </summary>
        public double GetDoubleCellValue(DataTable table, DataRow row, string columTitle)
        {
            var provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            if (!table.Columns.Contains(columTitle) ||
                row[columTitle].ToString() == "NaN" || DBNull.Value.Equals(row[columTitle]) ||
                row[columTitle].ToString() == "Inf" ||
                row[columTitle].ToString() == "-Inf" ||
                row[columTitle].ToString() == "")
            {
                return -1;
            }
            return Convert.ToDouble(row[columTitle], provider);
        }
    }
}
