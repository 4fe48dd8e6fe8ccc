/*
 * Exports a DataTable to an Excel file. DataTableToExcel picks the workbook format from the file
 * extension, writes a bold centred header row of column names and then every cell as text, and
 * saves the result to FileName. The outcome is reported through the ExportSuccess and
 * ExportFailure callbacks, which may be left null. On success the saved file is also opened with
 * Process.Start.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Diagnostics;
using System.IO;

namespace ChipApp.Utils
{
    /// <summary>
    /// 将DataTable转化为excel并导出
    /// </summary>
    public class ExcelHelper
    {
        /// <summary>
        /// Excel文件名，包括路径
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 数据源
        /// </summary>
        public System.Data.DataTable Data { get; set; }

        /// <summary>
        /// SheetName
        /// </summary>
        public string SheetName { get; set; } = "Sheet1";

        /// <summary>
        /// 导出成功
        /// </summary>
        public Action<string> ExportSuccess;

        /// <summary>
        /// 导出失败
        /// </summary>
        public Action<string> ExportFailure;

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="fileName">目标文件路径</param>
        /// <param name="data"></param>
        public ExcelHelper(string fileName,  System.Data.DataTable data)
        {
            FileName = fileName;
            Data = data;
        }

        /// <summary>
        ///DataTable导出到Excel文件
        /// </summary>
        public void DataTableToExcel()
        {
            try
            {
                // isSave stays false for an empty FileName, which then reaches the failure
                // callback with its fixed message.
                bool isSave = false;
                //文件名

                if (FileName != "")
                {
                    IWorkbook workbook = null;
                    // A null FileName makes Path.GetExtension return null, so ToLower throws and
                    // the message goes to ExportFailure.
                    string fileExt = Path.GetExtension(FileName).ToLower();
                    // Example: report.XLSX lowers to .xlsx and gets an XSSF workbook, while .xls
                    // gets HSSF; any other extension returns with neither callback invoked.
                    if (fileExt == ".xlsx")
                    {
                        workbook = new XSSFWorkbook();
                    }
                    else if (fileExt == ".xls")
                    {
                        workbook = new HSSFWorkbook();
                    }
                    else
                    {
                        return;
                    }

                    ISheet sheet = workbook.CreateSheet(SheetName);

                    //第一行为标题行
                    IRow headerRow = sheet.CreateRow(0);

                    //向第一行写入标题内容并加粗处理
                    ICellStyle style = workbook.CreateCellStyle();
                    style.Alignment = HorizontalAlignment.Center;
                    style.VerticalAlignment = VerticalAlignment.Center;
                    IFont font = workbook.CreateFont();
                    font.Boldweight = 32767;
                    style.SetFont(font);

                    for (int i = 0; i < Data.Columns.Count; ++i)
                    {
                        ICell cell = headerRow.CreateCell(i);
                        cell.CellStyle = style;
                        cell.SetCellValue(Data.Columns[i].ColumnName);
                    }

                    //向sheet中写入单元格内容
                    for (int i = 0; i < Data.Rows.Count; ++i)
                    {
                        // Data rows start at sheet row 1, under the header; each value is written
                        // as its ToString text, so numbers become strings and DBNull becomes
                        // empty.
                        IRow row = sheet.CreateRow(i + 1); //建立新行
                        for (int j = 0; j < Data.Columns.Count; ++j)
                        {
                            ICell cell = row.CreateCell(j); //创建单元格
                            cell.SetCellValue(Data.Rows[i][j].ToString()); //给单元格赋值
                        }
                    }

                    string path = Path.GetDirectoryName(FileName);
                    // A missing target folder is created first, so FileStream does not throw on a
                    // new path; a bare file name has no folder and is written where the program runs.
                    if (path != "" && !Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    //转为字节数组
                    MemoryStream ms = new MemoryStream();
                    // The whole workbook is written to memory first and then copied to the file in
                    // a single write.
                    workbook.Write(ms);
                    byte[] bytes = ms.ToArray();
                    // FileMode.Create overwrites an existing file of the same name.
                    using (FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(bytes, 0, bytes.Length);
                        fs.Flush();
                    }

                    isSave = true;
                }

                if (isSave && File.Exists(FileName))
                {
                    ExportSuccess?.Invoke("导出成功");
                    // Process.Start opens the file with the program associated with its extension;
                    // an exception here reaches ExportFailure after ExportSuccess already ran.
                    Process.Start(FileName);
                }
                else
                {
                    ExportFailure?.Invoke("文件已存在");
                }
            }
            catch (Exception ex)
            {
                // An exception thrown while building, writing or opening the file ends here with
                // its message.
                ExportFailure?.Invoke(ex.Message);
            }
        }
    }
}
