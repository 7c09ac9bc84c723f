/*
 * Builds Excel workbooks with Syncfusion XlsIO from the connected drive held in
 * CommonObjectService, and passes them to SaveService to save and open. GenerateCompareDocument
 * makes the first file in CompareRcFiles the reference: its values fix the rows, and each later
 * file's matching values are written beside them with a Yes/No match cell. GenerateDocument writes
 * one row per memory in MemoryCollection, using the detail keys of the first memory as columns.
 * Both lay out the same title, link, info block and note box, and the private Set* helpers apply
 * the colours held in the fields.
 */
using RC600_Editor.Services;
using Syncfusion.XlsIO;
using System.Globalization;
using System.Reflection;
using Color = Syncfusion.Drawing.Color;
using Application = Microsoft.Maui.Controls.Application;
using IRange = Syncfusion.XlsIO.IRange;


namespace RC600_Editor.Classes
{
    /// <summary>
    /// The only fields are the readonly colours below; each method works on locals and on the
    /// shared CommonObjectService state.
    /// </summary>
    public class DocumentGenerator
    {
        /// <summary>
        /// Dark red is used for the title font and, through SetHighLight, for the fill of label and
        /// header cells.
        /// </summary>
        private readonly Color _mainBgColor = Color.DarkRed;
        /// <summary>
        /// Colours for a later file's value and match cells when its value equals the reference
        /// value.
        /// </summary>
        private readonly Color _sameBgColor = Color.LightGoldenrodYellow;
        private readonly ExcelKnownColors _sameTextColor = ExcelKnownColors.Black;
        /// <summary>
        /// Colours for a later file's value and match cells when its value differs, white on red so
        /// mismatches stand out.
        /// </summary>
        private readonly Color _differentBgColor = Color.IndianRed;
        private readonly ExcelKnownColors _differentTextColor = ExcelKnownColors.White;
        /// <summary>
        /// The reference column uses the same yellow as a match, so only differences get a
        /// contrasting colour.
        /// </summary>
        private readonly Color _originalBgColor = Color.LightGoldenrodYellow;
        private readonly ExcelKnownColors _originalTextColor = ExcelKnownColors.Black;

        /// <summary>
        /// The method returns without output when the drive has no memories. A later file's value
        /// whose key the reference file lacks is left out of the sheet.
        /// </summary>
        public void GenerateCompareDocument()
        {
            var culture = CultureInfo.CurrentCulture;
            var trueString = "Yes";
            var falseString = "No";

            // These are the words written to each match column: Oui/Non when the two-letter
            // language name equals "FR", otherwise Yes/No.
            if (culture.TwoLetterISOLanguageName == "FR")
            {
                trueString = "Oui";
                falseString = "Non";
            }



            List<RcFile> compareRcFiles = CommonObjectService.ConnectedDrive.CompareRcFiles;
            // The header has three label columns, then the reference file's name, then each later
            // file's name followed by a " = " match column. With files A, B and C it reads Group,
            // Section, Parameter, A, B, =, C, =, so cc becomes 8.
            List<string> headerRow = new List<string>() { "Group   ", "Section   ", "Parameter   " };
            bool firstFile = true;
            foreach (RcFile rcFile in compareRcFiles)
            {
                // Any file not yet initialized has BuildStructure run on it, so that its
                // SectionGroups can be walked in the value loop below.
                if (!rcFile.IsInitialized) rcFile.BuildStructure();
                headerRow.Add(rcFile.StringName);
                
                // No match column follows the reference file, since later files are compared
                // against it.
                if (!firstFile) headerRow.Add(" = ");
                firstFile = false;
            }

            var connectedDrive = CommonObjectService.ConnectedDrive;
            if (connectedDrive == null || !connectedDrive.MemoryCollection.Any())
            {
                return;
            }

            var columnCount = connectedDrive.Is600 ? 6 : 5;
            // The name carries the drive name and a timestamp to the minute, so two runs within
            // the same minute produce the same file name.
            var outputFileName = $"RC-Editor {connectedDrive!.Name} compare {DateTime.Now:yyyyMMddHHmm}.xlsx";
            using ExcelEngine excelEngine = new ExcelEngine();
            {
                // The engine is a using declaration and is disposed when the method returns, so
                // the workbook is saved to the stream before then.
                var application = excelEngine.Excel;
                application.DefaultVersion = ExcelVersion.Xlsx;

                //Create a new workbook for this project
                var workbook = application.Workbooks.Create(1);
                // Grid lines are hidden so that the thin grey borders drawn below are the only
                // table lines.
                var worksheet = workbook.Worksheets[0];
                worksheet.IsGridLinesVisible = false;

                var assembly = typeof(App).GetTypeInfo().Assembly;
                // The logo is read from an embedded resource and placed at A1. When the resource
                // is not found, the sheet is built without it.
                Stream? imageStream = assembly.ReadResourceStream("the_eye.png");
                if (imageStream != null)
                {
                    worksheet.Pictures.AddPicture(1, 1, imageStream, 32, 32);
                }

                // B1 to N1 are merged so the 35-point drive name can run across the sheet;
                // AutofitRows later sizes row 1 to this font.
                worksheet.Range["B1:N1"].Merge();
                worksheet.Range["B1"].Text = connectedDrive.Name;
                worksheet.Range["B1"].CellStyle.Font.Bold = true;
                worksheet.Range["B1"].CellStyle.Font.RGBColor = _mainBgColor;
                worksheet.Range["B1"].CellStyle.Font.Size = 35;
                worksheet.Range["B1"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                worksheet.Range["B1"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;

                // B2 becomes a URL hyperlink that shows shorter display text and a screen tip.
                var hyperlink = worksheet.HyperLinks.Add(worksheet.Range["B2"]);
                hyperlink.Type = ExcelHyperLinkType.Url;
                hyperlink.Address = "https://www.loopstation-docs.example";
                hyperlink.ScreenTip = "Visit the RC-600 editor website";
                hyperlink.TextToDisplay = "www.loopstation-docs.example";

                worksheet.Range["A3"].Text = "Created By";
                worksheet.Range["A4"].Text = "Date";
                worksheet.Range["A5"].Text = "Time";

                // The date uses the current culture's month abbreviation, and the time uses a
                // 12-hour clock with an AM/PM designator.
                worksheet.Range["B3"].Text = "RC-Editor " + AppVersionInfo.CurrentVersion;
                worksheet.Range["B4"].Text = DateTime.Now.ToString("dd-MMM-yyyy");
                worksheet.Range["B5"].Text = DateTime.Now.ToString("hh:mm tt");

                // A3:B5 forms a boxed label/value block: the labels get the header highlight, and
                // only the outer edges get thin grey borders.
                SetHighLight(worksheet.Range["A3:A5"]);
                worksheet.Range["A3:A5"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignRight;
                worksheet.Range["A3:A5"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                worksheet.Range["B3:B5"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                worksheet.Range["B3:B5"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                worksheet.Range["A3:B3"].CellStyle.Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Thin;
                worksheet.Range["A5:B5"].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Thin;
                worksheet.Range["A3:A5"].CellStyle.Borders[ExcelBordersIndex.EdgeLeft].LineStyle = ExcelLineStyle.Thin;
                worksheet.Range["B3:B5"].CellStyle.Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Thin;
                worksheet.Range["A3:B3"].CellStyle.Borders[ExcelBordersIndex.EdgeTop].Color = ExcelKnownColors.Grey_25_percent;
                worksheet.Range["A5:B5"].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].Color = ExcelKnownColors.Grey_25_percent;
                worksheet.Range["A3:A5"].CellStyle.Borders[ExcelBordersIndex.EdgeLeft].Color = ExcelKnownColors.Grey_25_percent;
                worksheet.Range["B3:B5"].CellStyle.Borders[ExcelBordersIndex.EdgeRight].Color = ExcelKnownColors.Grey_25_percent;

                // Row 7 is the column header row, and data starts at row 8.
                var cc = headerRow.Count;
                for (int x = 0; x < cc; x++)
                {
                    string headerCell = headerRow[x];
                    worksheet.Range[7, x + 1].Text = headerCell;
                }
                SetHighLight(worksheet.Range[7, 1, 7, cc]);
                worksheet.Range[7, 1, 7, cc].CellStyle.Font.Size = 14;
                worksheet.Range[7, 1, 7, cc].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Medium;
                worksheet.Range[7, 1, 7, cc].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].Color = ExcelKnownColors.Grey_25_percent;

                var firstRow = 8;
                var rowCount = firstRow;
                // The root folder path spans D2 to the last header column; with two files cc is 6,
                // which gives D2:F2.
                worksheet.Range[2, 4, 2, cc].Merge();
                worksheet.Range["D2"].Text = connectedDrive.RootFolderPath;

                // Rows 3 to 5, from column D to the last header column, merge into one wrapped,
                // yellow-filled box that holds the drive's editor note.
                var forRange = worksheet.Range[3, 4, 5, cc];
                forRange.Merge();
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Thin;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Thin;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeLeft].LineStyle = ExcelLineStyle.Thin;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Thin;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeRight].Color = ExcelKnownColors.Grey_25_percent;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeTop].Color = ExcelKnownColors.Grey_25_percent;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeLeft].Color = ExcelKnownColors.Grey_25_percent;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeBottom].Color = ExcelKnownColors.Grey_25_percent;
                forRange.CellStyle.Color = Color.LightGoldenrodYellow;
                forRange.CellStyle.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                forRange.CellStyle.VerticalAlignment = ExcelVAlign.VAlignTop;
                forRange.CellStyle.WrapText = true;
                forRange.RichText.Text = connectedDrive.EditorNote;

                var lastRow = -1;
                var originalFile = -1;

                // Both maps are filled only from the reference file. The first maps each key to
                // its value for comparison, and the second to its sheet row, so a later file's
                // value lands on the reference row whatever order it arrives in. A duplicate key
                // within the reference file makes Dictionary.Add throw.
                Dictionary<string, RcValue> rcReferenceValues = new Dictionary<string, RcValue>();
                Dictionary<string, int> rcReferenceRows = new Dictionary<string, int>();

                // rowIfReference stays at the first data row, and row is reset to it for each
                // file. exitRow ends one past the reference file's last row and bounds the final
                // formatting.
                var row = rowCount;
                var rowIfReference = row;
                var exit = false;
                var exitRow = 0;
                foreach (var rcFile in compareRcFiles)
                {
                    originalFile++;
                    var isFirstRcFile = originalFile == 0;
                    lastRow = -1;
                    row = rowIfReference;
                    // Sends one progress message per file, such as "Compare 2 of 3 : [name]".
                    CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Information, $"Compare {originalFile + 1} of {compareRcFiles.Count} : [{rcFile.Name}]");
                    // Values are visited group by group and section by section, in each file's own
                    // structure order.
                    foreach (var group in rcFile.SectionGroups)
                    {
                        foreach (var section in group.Sections)
                        {
                            foreach (var rcValue in section.AllValues)
                            {
                                lastRow++;
                                string rcValueKey = rcValue.Key;
                                bool isSame = false;
                                // In the reference file, each value claims the next free row in
                                // walk order.
                                if (isFirstRcFile)
                                {
                                    rcReferenceValues.Add(rcValueKey, rcValue);
                                    rcReferenceRows.Add(rcValueKey, row);
                                }
                                else
                                {
                                    // In a later file, a key the reference lacks is skipped
                                    // entirely. A known key moves row back to the reference row,
                                    // so the row++ at the end of the loop only lays out rows for
                                    // the reference file.
                                    exit = rcReferenceValues.ContainsKey(rcValueKey);
                                    if (exit)
                                    {
                                        // The match is decided by == on Value, while the cell
                                        // shows DisplayValue.
                                        isSame = rcValue.Value == rcReferenceValues[rcValueKey].Value;
                                        row = rcReferenceRows[rcValueKey];
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }

                                // The label columns are written once, from the reference file.
                                if (isFirstRcFile)
                                {
                                    worksheet.Range[row, 1].Text = group.Name;
                                    worksheet.Range[row, 2].Text = section.DisplayName;
                                    worksheet.Range[row, 3].Text = rcValue.DisplayName;
                                }
                                // This gives the column of this file's value. The reference uses
                                // column 4; later file n uses 4 + 2n − 1, so file 1 writes columns
                                // 5 and 6 and file 2 writes columns 7 and 8, in line with the
                                // header order.
                                var testColumn = isFirstRcFile ? 4 + originalFile : 4 + (originalFile * 2 - 1);
                                if (isFirstRcFile)
                                {
                                    worksheet.Range[row, testColumn].Text = rcValue.DisplayValue;
                                    SetOriginal(worksheet.Range[row, testColumn]);
                                }
                                else
                                {
                                    // The value cell and its match cell share one style, from
                                    // either SetSame or SetDifferent.
                                    var forRange3 = worksheet.Range[row, testColumn, row, testColumn + 1];
                                    if (exit)
                                    {
                                        worksheet.Range[row, testColumn].Text = rcValue.DisplayValue;
                                        worksheet.Range[row, testColumn + 1].Text = isSame ? trueString : falseString;
                                    }
                                    else
                                    {
                                        worksheet.Range[row, testColumn].Text = "";
                                        worksheet.Range[row, testColumn + 1].Text = "Not found";
                                    }

                                    if (isSame)
                                    {
                                        SetSame(forRange3);
                                    }
                                    else
                                    {
                                        SetDifferent(forRange3);
                                    }
                                }

                                // Every cell of the row, up to the last header column, gets thin
                                // grey borders; the borders are redrawn each time a file writes to
                                // that row.
                                var forRange2 = worksheet.Range[row, 1, row, cc];
                                forRange2.CellStyle.Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Thin;
                                forRange2.CellStyle.Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Thin;
                                forRange2.CellStyle.Borders[ExcelBordersIndex.EdgeLeft].LineStyle = ExcelLineStyle.Thin;
                                forRange2.CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Thin;
                                forRange2.CellStyle.Borders[ExcelBordersIndex.EdgeRight].Color = ExcelKnownColors.Grey_25_percent;
                                forRange2.CellStyle.Borders[ExcelBordersIndex.EdgeTop].Color = ExcelKnownColors.Grey_25_percent;
                                forRange2.CellStyle.Borders[ExcelBordersIndex.EdgeLeft].Color = ExcelKnownColors.Grey_25_percent;
                                forRange2.CellStyle.Borders[ExcelBordersIndex.EdgeBottom].Color = ExcelKnownColors.Grey_25_percent;

                                row++;
                                // Only the reference file's passes move exitRow forward.
                                if (isFirstRcFile) exitRow = row;
                            }
                        }
                    }
                }
                // After the loop, row points wherever the last later file stopped, so it is reset
                // to the end of the reference rows.
                row = exitRow;
                // Alignment covers header row 7 down to one past the last data row.
                worksheet.Range[$"A{firstRow - 1}:A{row}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignRight;
                worksheet.Range[$"B{firstRow - 1}:B{row}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                // Row 1 is fitted to the large title, then columns are fitted to the widest text
                // from row 1 to the last data row.
                worksheet.Range[1, 1, 1, cc].AutofitRows();
                worksheet.Range[1, 1, row, cc].AutofitColumns();
                // A6 becomes the active cell when the workbook is opened.
                worksheet.Range["A6"].Activate();

                // The workbook is written into memory and the stream is rewound, so SaveAndView
                // reads it from the start.
                MemoryStream ms = new MemoryStream();
                workbook.SaveAs(ms);
                ms.Position = 0;

                var saveService = new SaveService();

                // Saving and opening run on the UI dispatcher. When there is no current
                // Application, nothing is saved.
                Application.Current?.Dispatcher.Dispatch(() =>
                {
                    saveService.SaveAndView(
                            outputFileName,
                            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ms);
                });
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Information, $"Compare complete");
            }

        }

        /// <summary>
        /// The method returns early when there is no drive or no memory. The keys from the first
        /// memory's PopulateMemoryDetails fix the columns and their order for every row.
        /// </summary>
        public void GenerateDocument()
        {
            var connectedDrive = CommonObjectService.ConnectedDrive;
            if (connectedDrive == null || !connectedDrive.MemoryCollection.Any())
            {
                return;
            }

            var columnCount = connectedDrive.Is600 ? 6 : 5;
            var outputFileName = $"RC-Editor {connectedDrive.Name} documentation {DateTime.Now:yyyyMMddHHmm}.xlsx";
            using ExcelEngine excelEngine = new ExcelEngine();
            {
                var application = excelEngine.Excel;
                application.DefaultVersion = ExcelVersion.Xlsx;

                //Create a new workbook for this project
                var workbook = application.Workbooks.Create(1);
                var worksheet = workbook.Worksheets[0];
                worksheet.IsGridLinesVisible = false;

                var assembly = typeof(App).GetTypeInfo().Assembly;
                Stream? imageStream = assembly.ReadResourceStream("the_eye.png");
                if (imageStream != null)
                {
                    worksheet.Pictures.AddPicture(1, 1, imageStream, 32, 32);
                }

                worksheet.Range["B1:N1"].Merge();
                worksheet.Range["B1"].Text = connectedDrive.Name;
                worksheet.Range["B1"].CellStyle.Font.Bold = true;
                worksheet.Range["B1"].CellStyle.Font.RGBColor = _mainBgColor;
                worksheet.Range["B1"].CellStyle.Font.Size = 35;
                worksheet.Range["B1"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                worksheet.Range["B1"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;

                var hyperlink = worksheet.HyperLinks.Add(worksheet.Range["B2"]);
                hyperlink.Type = ExcelHyperLinkType.Url;
                hyperlink.Address = "https://www.loopstation-docs.example";
                hyperlink.ScreenTip = "Visit the RC-600 editor website";
                hyperlink.TextToDisplay = "www.loopstation-docs.example";

                worksheet.Range["A3"].Text = "Created By";
                worksheet.Range["A4"].Text = "Date";
                worksheet.Range["A5"].Text = "Time";

                worksheet.Range["B3"].Text = "RC-Editor " + AppVersionInfo.CurrentVersion;
                worksheet.Range["B4"].Text = DateTime.Now.ToString("dd-MMM-yyyy");
                worksheet.Range["B5"].Text = DateTime.Now.ToString("hh:mm tt");

                SetHighLight(worksheet.Range["A3:A5"]);
                worksheet.Range["A3:A5"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignRight;
                worksheet.Range["A3:A5"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                worksheet.Range["B3:B5"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                worksheet.Range["B3:B5"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                worksheet.Range["A3:B3"].CellStyle.Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Thin;
                worksheet.Range["A5:B5"].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Thin;
                worksheet.Range["A3:A5"].CellStyle.Borders[ExcelBordersIndex.EdgeLeft].LineStyle = ExcelLineStyle.Thin;
                worksheet.Range["B3:B5"].CellStyle.Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Thin;
                worksheet.Range["A3:B3"].CellStyle.Borders[ExcelBordersIndex.EdgeTop].Color = ExcelKnownColors.Grey_25_percent;
                worksheet.Range["A5:B5"].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].Color = ExcelKnownColors.Grey_25_percent;
                worksheet.Range["A3:A5"].CellStyle.Borders[ExcelBordersIndex.EdgeLeft].Color = ExcelKnownColors.Grey_25_percent;
                worksheet.Range["B3:B5"].CellStyle.Borders[ExcelBordersIndex.EdgeRight].Color = ExcelKnownColors.Grey_25_percent;

                // columnCc and the key array come from the first memory only, so a key present
                // only in a later memory gets no column.
                var memoryValues = connectedDrive.MemoryCollection.First().PopulateMemoryDetails();
                var columnCc = memoryValues.Count;
                var memoryValuesKeys = memoryValues.Keys.ToArray();
                List<int> noteColumns = new List<int>();

                for (int x = 0; x < columnCc; x++)
                {
                    string memoryValuesKey = memoryValuesKeys[x];
                    worksheet.Range[7, x + 1].Text = memoryValuesKey;
                    // A header that contains "note", in any letter case, marks its column for a
                    // yellow fill on every data row.
                    if (memoryValuesKey.Contains("note", StringComparison.InvariantCultureIgnoreCase))
                    {
                        noteColumns.Add(x + 1);
                    }
                }
                SetHighLight(worksheet.Range[7, 1, 7, columnCc]);
                worksheet.Range[7, 1, 7, columnCc].CellStyle.Font.Size = 14;
                worksheet.Range[7, 1, 7, columnCc].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Medium;
                worksheet.Range[7, 1, 7, columnCc].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].Color = ExcelKnownColors.Grey_25_percent;

                var firstRow = 8;
                var rowCount = firstRow;
                // The path and note areas reach at least column G. With 3 detail columns, D2:G2
                // and D3:G5 are merged; with 10, D2:J2 and D3:J5.
                worksheet.Range[2, 4, 2, Math.Max(columnCc,7)].Merge();
                worksheet.Range["D2"].Text = connectedDrive.RootFolderPath;

                var forRange = worksheet.Range[3, 4, 5, Math.Max(columnCc, 7)];
                forRange.Merge();
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Thin;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Thin;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeLeft].LineStyle = ExcelLineStyle.Thin;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Thin;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeRight].Color = ExcelKnownColors.Grey_25_percent;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeTop].Color = ExcelKnownColors.Grey_25_percent;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeLeft].Color = ExcelKnownColors.Grey_25_percent;
                forRange.CellStyle.Borders[ExcelBordersIndex.EdgeBottom].Color = ExcelKnownColors.Grey_25_percent;
                forRange.CellStyle.Color = Color.LightGoldenrodYellow;
                forRange.CellStyle.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                forRange.CellStyle.VerticalAlignment = ExcelVAlign.VAlignTop;
                forRange.CellStyle.WrapText = true;
                forRange.RichText.Text = connectedDrive.EditorNote;

                var row = rowCount;

                foreach (var rcFile in connectedDrive.MemoryCollection)
                {
                    // Each memory's details are read by the first memory's keys, so its values
                    // land under the matching headers whatever order its own dictionary holds them
                    // in.
                    memoryValues = rcFile.PopulateMemoryDetails();
                    for (int x = 0; x < columnCc; x++)
                    {
                        worksheet.Range[row, x + 1].Text = memoryValues[memoryValuesKeys[x]];
                    }
                    // Every cell of the row, up to the last detail column, gets thin grey borders.
                    var forRange1 = worksheet.Range[row, 1, row, columnCc];
                    forRange1.CellStyle.Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Thin;
                    forRange1.CellStyle.Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Thin;
                    forRange1.CellStyle.Borders[ExcelBordersIndex.EdgeLeft].LineStyle = ExcelLineStyle.Thin;
                    forRange1.CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Thin;
                    forRange1.CellStyle.Borders[ExcelBordersIndex.EdgeRight].Color = ExcelKnownColors.Grey_25_percent;
                    forRange1.CellStyle.Borders[ExcelBordersIndex.EdgeTop].Color = ExcelKnownColors.Grey_25_percent;
                    forRange1.CellStyle.Borders[ExcelBordersIndex.EdgeLeft].Color = ExcelKnownColors.Grey_25_percent;
                    forRange1.CellStyle.Borders[ExcelBordersIndex.EdgeBottom].Color = ExcelKnownColors.Grey_25_percent;
                    // Only the note columns of this row get the yellow fill.
                    foreach (var note in noteColumns)
                    {
                        worksheet.Range[row, note].CellStyle.Color = Color.LightGoldenrodYellow;

                    }

                    // Each memory takes exactly one row, so the final row is 8 plus the number of
                    // memories.
                    row++;
                }

                // Alignment covers header row 7 down to one past the last data row.
                worksheet.Range[$"A{firstRow - 1}:A{row}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignRight;
                worksheet.Range[$"B{firstRow - 1}:B{row}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                worksheet.Range[1, 1, 1, columnCc].AutofitRows();
                worksheet.Range[1, 1, row, columnCc].AutofitColumns();
                worksheet.Range["A6"].Activate();

                // Same save path as the compare document: serialize, rewind, then dispatch
                // SaveAndView, but with no completion message.
                MemoryStream ms = new MemoryStream();
                workbook.SaveAs(ms);
                ms.Position = 0;

                var saveService = new SaveService();

                Application.Current?.Dispatcher.Dispatch(() =>
                {
                    saveService.SaveAndView(
                            outputFileName,
                            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ms);
                });

            }

        }

        /// <summary>
        /// Applies bold white text on the dark red fill, for the label cells and the header row.
        /// </summary>
        private void SetHighLight(IRange range)
        {
            range.CellStyle.Font.Bold = true;
            range.CellStyle.Color = _mainBgColor;
            range.CellStyle.Font.Color = ExcelKnownColors.White;
        }

        /// <summary>
        /// Marks a later file's value and match cells whose value equals the reference: bold black
        /// text on yellow.
        /// </summary>
        private void SetSame(IRange range)
        {
            range.CellStyle.Font.Bold = true;
            range.CellStyle.Color = _sameBgColor;
            range.CellStyle.Font.Color = _sameTextColor;
        }

        /// <summary>
        /// Marks a later file's value and match cells whose value differs: bold white text on red.
        /// </summary>
        private void SetDifferent(IRange range)
        {
            range.CellStyle.Font.Bold = true;
            range.CellStyle.Color = _differentBgColor;
            range.CellStyle.Font.Color = _differentTextColor;
        }

        /// <summary>
        /// Styles the reference file's value column: bold black text on yellow.
        /// </summary>
        private void SetOriginal(IRange range)
        {
            range.CellStyle.Font.Bold = true;
            range.CellStyle.Color = _originalBgColor;
            range.CellStyle.Font.Color = _originalTextColor;
        }
    }
}
