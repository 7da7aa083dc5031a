/*
 * Converts delimited text into a DataSet holding one table: the first line gives the column names,
 * and every later CRLF-separated line becomes a row. The MemoryStream overload wraps the bytes in
 * a Windows-1252 reader and passes it to the StreamReader overload, which does all the parsing.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System;
using System.IO;
using System.Data;

//
//******  Convert Textfile to DataSet/Table  ******
//
namespace Build.DataAccessLayer
{
    public class TextToDataSet
    {
        public static DataSet Convert(StreamReader s, string tableName, string delimiters)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }
            DataSet dataSet = new DataSet();
            // Moves the underlying stream back to its start before the header is read, so the base
            // stream must be seekable.
            s.BaseStream.Seek(0, SeekOrigin.Begin);
            string line = s.ReadLine();
            //
            // Parse header line.
            //
            if (line != null)
            {
                // Each delimiter character splits on its own, and empty fields between adjacent
                // delimiters still become column names.
                string[] headers = line.Split(delimiters.ToCharArray());
                dataSet.Tables.Add(tableName);
                foreach (string header in headers)
                {
                    bool headerHasBeenAddedSuccessfully = false;
                    string cleanHeaderPostFix = "";
                    int suffixNumber = 0;
                    // Repeats until a free name is found, adding _1, _2 and so on. For example,
                    // headers "A#", "A", "A" become "A", then "A_1" (because "A" is taken), then
                    // "A_2" (because "A" and "A_1" are taken).
                    while (!headerHasBeenAddedSuccessfully)
                    {
                        string cleanHeader = header + cleanHeaderPostFix;
                        //
                        // The characters ' and # are restricted so they shall be replaced by empty strings if existed in the header
                        //
                        cleanHeader = cleanHeader.Replace("#", "");
                        cleanHeader = cleanHeader.Replace("'", "");
                        //
                        // & restricted char
                        //
                        cleanHeader = cleanHeader.Replace("&", "");
                        //
                        // degree restricted char
                        //
                        cleanHeader = cleanHeader.Replace("°", "");
                        if (!dataSet.Tables[tableName].Columns.Contains(cleanHeader))
                        {

                            dataSet.Tables[tableName].Columns.Add(cleanHeader);
                            headerHasBeenAddedSuccessfully = true;
                        }
                        else
                        {
                            suffixNumber++;
                            cleanHeaderPostFix = "_" + suffixNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }

                    }
                }
            }
            //
            // Read remaining lines for content.
            //
            string allData = s.ReadToEnd();
            {
                // Splits only on CRLF, so a lone LF stays inside a row's text.
                string[] lines = Regex.Split(allData, "\r\n");
                {
                    {
                        for (int i = 0; i < lines.Length; i++)
                        {
                            // Skips the empty piece left by a final line break. With an empty
                            // stream, this is the only piece, so the DataSet comes back with no
                            // table at all.
                            if (i == lines.Length - 1 && lines[i].Length == 0)
                            {
                                continue;
                            }
                            string[] values = lines[i].Split(delimiters.ToCharArray());
                            // Splits values the same way as the header; a line with more values
                            // than columns makes Add throw.
                            dataSet.Tables[tableName].Rows.Add(values);
                        }
                        return dataSet;
                    }
                }
            }
        }


        public static DataSet Convert(MemoryStream mem, string tableName, string delimiters)
        {
            // Code page 1252 is the Windows Western European encoding, used here in place of
            // UTF-8.
            System.IO.StreamReader s = new System.IO.StreamReader(mem, Encoding.GetEncoding(1252));

            return TextToDataSet.Convert(s, tableName, delimiters);
        }

    }
}
