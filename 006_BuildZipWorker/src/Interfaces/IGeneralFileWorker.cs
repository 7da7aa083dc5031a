/*
 * Declares the table-reading, zip-checking and cell-reading operations that GeneralFileWorker
 * implements, so callers can depend on the contract.
 */
using System.Data;

namespace Build.ZipWorker.Interfaces
{
    public interface IGeneralFileWorker
    {
        /// <summary>
        /// These defaults apply only when called through this interface: an entry containing
        /// ".tsk", table "TaskLog", and delimiter ";".
        /// </summary>
        DataTable ReadTableFromZip(string filePath, string extension = ".tsk", string tableName = "TaskLog", string delimiter = ";");
        string GetTskFileName(string filePath);
        DataTable ReadTableFromNotZippedFile(string filePath, string tableName, string delimiters);

        bool IsFileOfExtensionInsideZip(string zipFilePath, string extension);

        string GetStringCellValue(DataTable table, DataRow row, string columTitle);
        bool GetCheckDoubleCellValue(DataTable table, DataRow row, string columTitle);
        double GetDoubleCellValue(DataTable table, DataRow row, string columTitle);
    }
}
