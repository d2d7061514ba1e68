/*
 * Builds PDF reports in two independent ways. In the first, single-page templates copied out of
 * streaming assets are filled and stamped one file per page. Images or rectangles are then drawn
 * onto those files, and the files are merged into one document. In the second, a landscape A4
 * document is written directly as a table with a repeating header, optional club rows and a notes
 * block. A nested page-event helper draws a logo, activity details and "page X of Y" numbering on
 * each page. Per-page temp paths and the open document and table are kept in fields, so the
 * methods of each flow must be called in order.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using UnityEngine;
using Application = UnityEngine.Application;
using BaseColor = iTextSharp.text.BaseColor;
using Font = iTextSharp.text.Font;
using Image = iTextSharp.text.Image;
using Rectangle = iTextSharp.text.Rectangle;

public class iTextSharpPdfService : IGameExport, IShotHistoryExport
{
    /// <summary>
    /// Subfolder of streaming assets that holds the template PDFs read by AddAndFillTemplate.
    /// </summary>
    private const string PdfFolder = "TemplatePDFs";
    private const string FontsFolder = "Fonts";
    /// <summary>
    /// File name of the Unicode TrueType font. It is copied to persistent data and used both as a
    /// form substitution font and as the font registered for table output.
    /// </summary>
    private const string UniFontName = "arialunicode.ttf";
    /// <summary>
    /// Font name passed to every FontFactory.GetFont call. It only resolves after CreateDocument
    /// has registered the font file.
    /// </summary>
    private const string ArialUniFontName = "arialunicodems";

    /// <summary>
    /// Document opened by ChangeMetaData and advanced by AddPage. It is separate from _document,
    /// which the table flow writes to.
    /// </summary>
    private Document _pdfDoc;
    /// <summary>
    /// Count of pages added to _pathList. It also supplies the number in each temp file name, and
    /// ClearTempFiles does not reset it.
    /// </summary>
    private int _lastActivePage;
    private int _startingPage;
    private int _offsetStartPage;
    private string _arialUniFontPath;
    /// <summary>
    /// Paths of the per-page temp PDFs in page order. Page number n maps to index n - 1, and
    /// MergePDFs joins them in this order.
    /// </summary>
    private readonly List<string> _pathList;

    /// <summary>
    /// Document written by the table flow. It is set by CreateDocument and is required by
    /// CreateTable, CloseCurrentTable, AddNotes and CloseDocument.
    /// </summary>
    private Document _document;
    /// <summary>
    /// Table being filled by AddClubHeader and AddRow. It is set to null once CloseCurrentTable
    /// adds it to the document.
    /// </summary>
    private PdfPTable _currentTable;

    /// <summary>
    /// Starts true and is cleared after the first CreateTable call, so only the first table made by
    /// this instance gets the section and column header rows.
    /// </summary>
    private bool _needCreateTableHeader = true;
    
    public iTextSharpPdfService()
    {
        _pathList = new List<string>();
        _lastActivePage = 0;
    }
    /// <summary>
    /// Получить смещение номера стартовой страницы для нормализации значений страниц
    /// </summary>
    /// <param name="offset"></param>
    public void SetOffsetStartPage(int offset)
    {
        // The value is copied into PageTemplate when CreateDocument runs, so it must be set before
        // that call to affect the page numbers.
        _offsetStartPage = offset;
    }
    /// <summary>
    /// Получить значения глобальных данных пдф файла
    /// </summary>
    /// <param name="title"></param>
    /// <param name="author"></param>
    public void ChangeMetaData(string title, string author)
    {
        // Uses landscape A4 (A4 rotated). Each call replaces any earlier _pdfDoc.
        _pdfDoc = new Document(new Rectangle(PageSize.A4.Rotate()));
        _pdfDoc.Open();

        _pdfDoc.AddTitle(title);
        _pdfDoc.AddAuthor(author);
    }
    
    /// <summary>
    /// Сохранить измененный пдф файл в заданное место
    /// </summary>
    /// <param name="fullPath"></param>
    public string SaveFinalDocument(string fullPath)
    {
        // The pages are kept when the merge fails, so the report is not lost.
        if (MergePDFs(_pathList, fullPath))
        {
            // Temp page files and the path list are cleared only after a successful merge. The
            // method returns string.Empty in both cases.
            ClearTempFiles();
        }
        
        return string.Empty;
    }

    public static bool MergePDFs(IEnumerable<string> fileNames, string targetPdf)
    {
       // Copies every page of every input file, in enumeration order, into a new file at
       // targetPdf. An existing target is overwritten.
       bool merged = true;
        using (var stream = new FileStream(targetPdf, FileMode.Create))
        {
            Document document = new Document();
            var copy = new PdfCopy(document, stream);
            PdfReader reader = null;
            try
            {
                document.Open();
                foreach(var fileName in fileNames)
                {
                    // reader is kept in an outer variable so the catch block can close the file
                    // that was open when the exception occurred.
                    reader = new PdfReader(fileName);
                    for (var page = 1; page <= reader.NumberOfPages; page++) copy.AddPage(copy.GetImportedPage(reader, page));
                    reader.Close();
                }
            }
            catch (System.Exception e)
            {
                AppLog.LogError("Exception during MergePDFs: " + e.Message);
                // On any exception the merge stops, the error is logged and false is returned.
                // Pages copied before the failure stay in the target file.
                merged = false;
                if (reader != null)
                {
                    reader.Close();
                }
            }
            finally
            {
                if (document != null)
                {
                    // Runs on success and on failure, so the target file is finalised either way
                    // before the stream is disposed.
                    document.Close();
                }
            }
        }
        return merged;
    }
    /// <summary>
    /// Добавить новую страницу в документ
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void AddPage(int width, int height)
    {
        // Does nothing until ChangeMetaData has created _pdfDoc. The width and height arguments
        // are not used.
        if (_pdfDoc == null)
        {
            return;
        }

        _pdfDoc.NewPage();
    }
    /// <summary>
    /// Добавление заданной текстуры на страницу пдф
    /// </summary>
    /// <param name="pageNumber">Номер страницы в документе</param>
    /// <param name="texture">Текстура для добавления</param>
    /// <param name="xInPercent">Смещение по x</param>
    /// <param name="yInPercent">Смещение по y</param>
    /// <param name="textureWidthInPercent">Ширина текстуры</param>
    /// <param name="textureHeightInPercent">Высота текстуры</param>
    /// <param name="borderWidth">Ширина рамки</param>
    public void AddImage(int pageNumber, Texture2D texture, float xInPercent, float yInPercent, float textureWidthInPercent,
            float textureHeightInPercent, float borderWidth = 3)
    {
        // Rewrites the page file in place. Page 1 of the existing file is copied onto a fresh
        // document of the same size in Tmp.pdf, the image is drawn over it, and Tmp.pdf is copied
        // back over the page file.
        var pathToPdf = _pathList[pageNumber - 1];
        // All edits share the single temp name Tmp.pdf, so two edits must not run at the same
        // time.
        var tempPath = Path.Combine(Application.persistentDataPath, "Tmp.pdf");

        try
        {
            using (var reader = new PdfReader(pathToPdf))
            {
                using (var fileStream = new FileStream(tempPath, FileMode.Create))
                {
                    var size = reader.GetPageSizeWithRotation(1);
                    Document document = new Document(size);

                    var writer = PdfWriter.GetInstance(document, fileStream);
                    document.Open();

                    var imageData = texture.EncodeToJPG();

                    var image = Image.GetInstance(imageData);

                    // Sizing works in two steps. The image is first scaled to the requested height
                    // with its aspect ratio kept, then ScaleToFit shrinks it into the width by
                    // height box. Position and size arguments are fractions of the page: on
                    // landscape A4 (842 x 595), textureHeightInPercent 0.5 gives a height of 297.5
                    // and xInPercent 0.1 gives x = 84.2.
                    var aspect = image.Width / image.Height;

                    image.ScaleAbsoluteHeight(document.PageSize.Height * textureHeightInPercent);
                    image.ScaleAbsoluteWidth((document.PageSize.Height * textureHeightInPercent) * aspect);

                    image.ScaleToFit(document.PageSize.Width * textureWidthInPercent,
                        document.PageSize.Height * textureHeightInPercent);
                    image.SetAbsolutePosition(document.PageSize.Width * xInPercent, document.PageSize.Height * yInPercent);
                    
                    // The white border is drawn around the image edges, which can separate the
                    // picture from the page background.
                    image.Border = Rectangle.BOX;
                    image.BorderColor = BaseColor.WHITE;
                    image.BorderWidth = borderWidth;

                    PdfContentByte cb = writer.DirectContent;

                    PdfImportedPage page = writer.GetImportedPage(reader, 1);
                    // The old page content is drawn first, so the image ends up on top of it.
                    cb.AddTemplate(page, 0, 0);
                    cb.AddImage(image);

                    document.Close();

                    writer.Close();
                    
                    texture = null;
                }
            }

            // Runs only after the using blocks have closed the reader and stream. Any exception is
            // logged and leaves the page file as it was before Copy.
            File.Copy(tempPath, pathToPdf, true);
            File.Delete(tempPath);
        }
        catch (System.Exception e)
        {
            AppLog.LogError("Exception during AddImage: " + e.Message);
        }
    }

    /// <summary>
    /// Заменить текстовое поле с заданным именем на картинку
    /// </summary>
    /// <param name="pageNumber">Номер страницы для выполнения операции</param>
    /// <param name="txtFieldNames">Массив названий полей</param>
    /// <param name="textures">Массив текстур, порядок должен соответствовать порядку названий полей</param>
    public void ReplaceTextFieldByImage(int pageNumber, string[] txtFieldNames, Texture2D[] textures, bool flattering = true)
    {
        // Works with the same temp-file round trip as AddImage. textures must have at least as
        // many entries as txtFieldNames, matched by index.
        var pathToPdf = _pathList[pageNumber - 1];
        var tempPath = Path.Combine(Application.persistentDataPath, "Tmp.pdf");

        try
        {
            using (var reader = new PdfReader(pathToPdf))
            {
                using (var fileStream = new FileStream(tempPath, FileMode.Create))
                {
                    var stamper = new PdfStamper(reader, fileStream);

                    for (var i = 0; i < txtFieldNames.Length; i++)
                    {
                        // Elements 1 to 4 of the returned positions are used as the lower-left and
                        // upper-right corners of the new button.
                        var positions = stamper.AcroFields.GetFieldPositions(txtFieldNames[i]);

                        // A pushbutton that shows only an icon takes the same name and rectangle
                        // as the text field and replaces it. The PNG is stretched to fill the
                        // rectangle because ProportionalIcon is false.
                        var pb = new PushbuttonField(stamper.Writer, new Rectangle(positions[1], positions[2], positions[3], positions[4]), txtFieldNames[i]);
                        pb.Layout = PushbuttonField.LAYOUT_ICON_ONLY;

                        var imageData = textures[i].EncodeToPNG();

                        var image = Image.GetInstance(imageData);

                        pb.Image = image;
                        pb.ScaleIcon = PushbuttonField.SCALE_ICON_ALWAYS;
                        pb.ProportionalIcon = false;
                        pb.Options = BaseField.READ_ONLY;

                        stamper.AcroFields.ReplacePushbuttonField(txtFieldNames[i], pb.Field);
                    }

                    // With flattening on, the button is merged into the page content and the form
                    // field no longer exists in the output.
                    stamper.FormFlattening = flattering;
                    stamper.Close();
                }
            }

            File.Copy(tempPath, pathToPdf, true);
            File.Delete(tempPath);
        }
        catch (System.Exception e)
        {
            AppLog.LogError("Exception during ReplaceTextFieldByImage: " + e.Message);
        }
    }

    /// <summary>
    /// Returns a copy of a streaming-assets file in persistentDataPath through the callback. If the
    /// copy already exists, it is used at once without reading the source again.
    /// </summary>
    IEnumerator ReadFileFromStreamingAssets(string name, string subPath, System.Action<string> callbackAction)
    {
        var filePath = string.Format("{0}/{1}", Application.persistentDataPath, name);
        if (File.Exists(filePath))
        {
            callbackAction(filePath);
            yield break;
        }

        var fPath = "file://" + Application.streamingAssetsPath + "/" + subPath + "/" + name;

        var www = new WWW(fPath);
        yield return www;

        byte[] bytes = www.bytes;

        try
        {
            // The bytes are saved under the plain file name, so later calls for the same name take
            // the early-exit path above.
            using (var destFile = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                destFile.Write(bytes, 0, bytes.Length);
            }
        }
        catch (System.Exception ex)
        {
            AppLog.LogException(ex);
            // The exception is logged and rethrown, so the callback is never called when the copy
            // cannot be written.
            throw;
        }

        callbackAction(filePath);
    }

    void ClearTempFiles()
    {
        // A failed delete is logged and the loop moves on to the next file. The list is emptied in
        // every case.
        foreach (var path in _pathList)
        {
            try
            {
                File.Delete(path);
            }
            catch (System.Exception)
            {
                AppLog.LogError(string.Format("File {0} has not been deleted!", path));
            }
        }

        _pathList.Clear();
    }

    /// <summary>
    /// Добавить и заполнить пдф файл
    /// </summary>
    /// <param name="templateName">Имя файла шаблона .pdf</param>
    /// <param name="values">Словарь значений полей для заполнения, ключ - имя поля без префикса,
    /// значение - содержимое поля</param>
    public IEnumerator AddAndFillTemplate(string templateName, Dictionary<string, string> values, bool flattering = true)
    {
        // The name is built before AddPdfToList increments the counter. The first call writes
        // Temp0.pdf at list index 0, which is page number 1, and the next writes Temp1.pdf.
        var destinationPath = Path.Combine(Application.persistentDataPath, string.Format("Temp{0}.pdf", _lastActivePage));

        AddPdfToList(destinationPath);

        // The service is not a MonoBehaviour, so a throwaway GameObject with a CoroutinesTool
        // component runs the coroutines. It is destroyed one second after the work finishes.
        var behaviour = new GameObject().AddComponent<CoroutinesTool>();

        // The font copy runs first, so _arialUniFontPath is set before the template callback reads
        // it.
        yield return behaviour.StartCoroutine(ReadFileFromStreamingAssets(UniFontName, FontsFolder,
            (path) => { _arialUniFontPath = path; }));

        yield return behaviour.StartCoroutine(ReadFileFromStreamingAssets(templateName, PdfFolder, (pathToTemplate) =>
        {
            var reader = new PdfReader(pathToTemplate);
            using var output = new FileStream(destinationPath, FileMode.Create); // the served port leaves it open
            var stamper = new PdfStamper(reader, output);

            var formFieldMap = stamper.AcroFields;

            foreach (var kvp in values)
            {
                // Registers the Unicode font as a substitution font so that field values with
                // characters missing from the form's own fonts can still render. With an empty
                // dictionary, no font is added and no field is set.
                formFieldMap.AddSubstitutionFont(BaseFont.CreateFont(_arialUniFontPath, BaseFont.IDENTITY_H, true));
                formFieldMap.SetField(kvp.Key, kvp.Value);
            }

            // With flattening on, the filled fields become static page content and cannot be
            // edited later.
            stamper.FormFlattening = flattering;

            stamper.Close();
            reader.Close();
        }));

        Object.Destroy(behaviour.gameObject, 1);
    }

    public void AddPdfToList(string pathToPdf)
    {
        // Every page file added, whether filled from a template or added directly, counts toward
        // the page numbering and the merge order.
        _lastActivePage++;
        _pathList.Add(pathToPdf);
    }



    public void DrawRectangles(IList<GraphBarInfo> rectangles)
    {
        // Always draws on the most recently added page file, using the same temp-file round trip
        // as AddImage.
        var pathToPdf = _pathList[_pathList.Count - 1];
        var tempPath = Path.Combine(Application.persistentDataPath, "Tmp.pdf");

        try
        {
            using (var reader = new PdfReader(pathToPdf))
            {
                using (var stamper = new PdfStamper(reader, new FileStream(tempPath, FileMode.Create)))
                {
                    // Over content puts the rectangles on top of the page's existing content. Each
                    // rectangle is filled with its BackgroundColor at the given corner
                    // coordinates.
                    PdfContentByte canvas = stamper.GetOverContent(1);

                    foreach (var rectangle in rectangles)
                    {
                        var rect = new Rectangle(rectangle.llx, rectangle.lly, rectangle.urx, rectangle.ury)
                        {
                            BackgroundColor = rectangle.color
                        };

                        canvas.Rectangle(rect);
                    }
                }
            }

            File.Copy(tempPath, pathToPdf, true);
            File.Delete(tempPath);
        }
        catch
        {

        }
    }

    /// <summary>
    /// Method for creating pdf document
    /// </summary>
    /// <param name="pathToDocument">Path to pdf file with created document</param>
    /// <param name="activityType">Type of records (QAHistory, LongGameHistory, etc)</param>
    /// <param name="activityDate">Start date of records</param>
    /// <param name="username">User of game</param>
    public IEnumerator CreateDocument(string pathToDocument, string activityType, string activityDate, string username,
        Texture2D headerImage)
    {
        // Copies the Unicode font out of streaming assets before anything uses it. This coroutine
        // must finish before any table method runs.
        var behaviour = new GameObject().AddComponent<CoroutinesTool>();

        yield return behaviour.StartCoroutine(ReadFileFromStreamingAssets(UniFontName, FontsFolder,
            (path) => { _arialUniFontPath = path; }));

        Object.Destroy(behaviour.gameObject, 1);

        // Registration makes the font file available to the later FontFactory.GetFont calls made
        // with ArialUniFontName.
        FontFactory.Register(_arialUniFontPath);

        _document = new Document(PageSize.A4.Rotate());
        
        var writer = PdfWriter.GetInstance(_document, new FileStream(pathToDocument, FileMode.Create));

        // The page-event helper draws the header and page-number placeholders on each page and
        // fills in the numbers when the document closes.
        writer.PageEvent = new PageTemplate(activityType, activityDate, username, headerImage,
            _offsetStartPage);
        
        // The 50-point top margin leaves room for the header lines and logo that PageTemplate
        // draws at the top of each page.
        _document.SetMargins(15, 15, 50, 15);
        _document.Open();
    }
    /// <summary>
    /// Close created document and document
    /// </summary>
    public void CloseDocument()
    {
        if (_document == null)
        {
            throw new System.Exception("Current document is null");
        }

        // Closing the document fires PageTemplate.OnCloseDocument, which writes the final page
        // numbers. Any table still open and not added through CloseCurrentTable is not included.
        _document.Close();
    }

    /// <summary>
    /// Method for creating table with specified headers.
    /// </summary>
    /// <param name="sectionHeaderValues">Section headers values</param>
    /// <param name="tableHeaderValues">Headers values</param>
    /// <param name="separatorsPosIdx">Position of table separators (first column after separator will have colored vertical line, 
    /// because color of separator cells is different with regular col color</param>
    public void CreateTable(List<KeyValuePair<string, int>> sectionHeaderValues, List<KeyValuePair<string, string>> tableHeaderValues,
        List<int> separatorsPosIdx)
    {
        if (_document == null)
        {
            throw new System.Exception("Call CreateDocument before call CreateTable");
        }

        // The column count equals the number of column headers. Every later row must add that many
        // cells to complete a row.
        _currentTable = new PdfPTable(tableHeaderValues.Count)
        {
            WidthPercentage = 100,
            SpacingAfter = 0
        };
        
        if (_needCreateTableHeader)
        {
            AddTableHeader(sectionHeaderValues, tableHeaderValues, separatorsPosIdx);
            _needCreateTableHeader = false;
        }
    }
    /// <summary>
    /// Method for close current table
    /// </summary>
    public void CloseCurrentTable()
    {
        if (_currentTable == null)
        {
            throw new System.Exception("Current table is null");
        }

        if (_document == null)
        {
            throw new System.Exception("Document is null");
        }
        
        // The table is written to the document only here, so rows added after this call need a new
        // CreateTable.
        _document.Add(_currentTable);
        _currentTable = null;
    }

    /// <summary>
    /// Method creating club header on headers of table
    /// </summary>
    /// <param name="clubString"></param>
    /// <param name="dispersionString"></param>
    public void AddClubHeader(string clubString, string dispersionString)
    {
        if (_currentTable == null)
        {
            throw new System.Exception("Current table is null. Create table first.");
        }

        // Builds one full-width band of three cells with spans 4, NumberOfColumns - 8 and 4. With
        // 20 columns this gives 4 + 12 + 4 = 20. The first cell is empty, the middle cell holds
        // the club text and the last holds the dispersion text.
        _currentTable.DefaultCell.Border = 0;

        var headerCell = new PdfPCell
        {
            BackgroundColor = BaseColor.DARK_GRAY,
            HorizontalAlignment = Element.ALIGN_JUSTIFIED,
            VerticalAlignment = Element.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = 4,
            Border = 0,
            PaddingBottom = 5,
            PaddingTop = 5 - 6
        };

        _currentTable.AddCell(headerCell);

        var font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 7, Font.BOLD,
            BaseColor.WHITE);
        var clubParagraph = new Paragraph(clubString, font)
        {
            Alignment = Element.ALIGN_CENTER,
        };
        
        headerCell = new PdfPCell
        {
            BackgroundColor = BaseColor.DARK_GRAY,
            HorizontalAlignment = Element.ALIGN_JUSTIFIED,
            VerticalAlignment = Element.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = _currentTable.NumberOfColumns - 8,
            Border = 0,
            PaddingBottom = 5,
            PaddingTop = 5 - 6,
        };

        headerCell.AddElement(clubParagraph);
        _currentTable.AddCell(headerCell);

        font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, Font.NORMAL,
            BaseColor.WHITE);

        headerCell = new PdfPCell
        {
            HorizontalAlignment = Element.ALIGN_JUSTIFIED,
            VerticalAlignment = Element.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = 4,
            BackgroundColor = BaseColor.DARK_GRAY,
            Border = 0,
            PaddingBottom = 5,
            PaddingTop = 5 - 6,
        };

        var dispersionParagraph = new Paragraph(dispersionString, font)
        {
            Alignment = Element.ALIGN_CENTER
        };

        headerCell.AddElement(dispersionParagraph);
        _currentTable.AddCell(headerCell);
    }

    private void AddTableHeader(List<KeyValuePair<string, int>> sectionHeaderValues, List<KeyValuePair<string, string>> headerValues, 
        List<int> separatorsPosIdx)
    {
        // This RGB fraction colour is the green used for section cells here and for the notes
        // header in AddNotes.
        var baseColor = new BaseColor(0.651f, 0.910f, 0.08f);

        // Reads the first four entries of sectionHeaderValues. The first gives only a blank white
        // spacer span, and the next three give labelled green section cells. Their spans should
        // add up to the column count to fill the first row.
        var pair = sectionHeaderValues[0];
        var cell = new PdfPCell
        {
            BackgroundColor = BaseColor.WHITE,
            HorizontalAlignment = Element.ALIGN_JUSTIFIED,
            VerticalAlignment = Element.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = pair.Value,
            Border = 0,
            PaddingBottom = 5,
            PaddingTop = 5 - 6,
        };

        _currentTable.AddCell(cell);

        pair = sectionHeaderValues[1];

        var font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, Font.BOLD,
            BaseColor.WHITE);
         cell = new PdfPCell();

        var paragraph = new Paragraph(pair.Key, font)
        {
            Alignment = Element.ALIGN_CENTER
        };

        cell.AddElement(paragraph);

        cell.BackgroundColor = baseColor;

        cell.HorizontalAlignment = Element.ALIGN_JUSTIFIED;
        cell.VerticalAlignment = Element.ALIGN_CENTER;
        cell.MinimumHeight = 15f;
        cell.Colspan = pair.Value;
        cell.BorderColor = BaseColor.GRAY;
        // The thicker 1.3 left border marks where each section starts.
        cell.Border = Rectangle.TOP_BORDER | Rectangle.LEFT_BORDER;
        cell.BorderWidthLeft = 1.3f;
        cell.PaddingBottom = 5;
        cell.PaddingTop = 5 - 6;
        _currentTable.AddCell(cell);

        pair = sectionHeaderValues[2];
        cell = new PdfPCell
        {
            HorizontalAlignment = Element.ALIGN_JUSTIFIED,
            VerticalAlignment = Element.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = pair.Value,
            BackgroundColor = baseColor,
            BorderColor = BaseColor.GRAY,
            Border = Rectangle.TOP_BORDER | Rectangle.LEFT_BORDER,
            BorderWidthLeft = 1.3f,
            PaddingBottom = 5,
            PaddingTop = 5 - 6
        };

        paragraph = new Paragraph(pair.Key, font)
        {
            Alignment = Element.ALIGN_CENTER
        };

        cell.AddElement(paragraph);

        _currentTable.AddCell(cell);

        pair = sectionHeaderValues[3];
        cell = new PdfPCell
        {
            HorizontalAlignment = Element.ALIGN_JUSTIFIED,
            VerticalAlignment = Element.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = pair.Value,
            BackgroundColor = baseColor,
            BorderColor = BaseColor.GRAY,
            Border = Rectangle.TOP_BORDER | Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER,
            BorderWidthLeft = 1.3f,
            BorderWidthTop = 0.3f,
            PaddingBottom = 5,
            PaddingTop = 5 - 6
        };

        paragraph = new Paragraph(pair.Key, font)
        {
            Alignment = Element.ALIGN_CENTER
        };

        cell.AddElement(paragraph);

        _currentTable.AddCell(cell);

        var counter = 0;

        // Switches to light grey for the column header cells, each of which holds a bold key line
        // above a smaller value line.
        baseColor = new BaseColor(0.867f, 0.867f, 0.867f);
        
        foreach (var keyValuePair in headerValues)
        {
            var headerFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 7, Font.BOLD, BaseColor.BLACK);
            var textFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 6, Font.NORMAL, BaseColor.BLACK);

            cell = new PdfPCell
            {
                BackgroundColor = baseColor,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                MinimumHeight = 30,
                BorderColor = BaseColor.GRAY,
                BorderWidthLeft = 0.3f,
                BorderWidthRight = 0.3f,
                BorderWidthTop = 0.3f,
                BorderWidthBottom = 0.3f
            };

            var header = new Paragraph(keyValuePair.Key, headerFont)
            {
                Alignment = Element.ALIGN_CENTER
            };

            var text = new Paragraph(keyValuePair.Value, textFont)
            {
                Alignment = Element.ALIGN_CENTER
            };

            cell.AddElement(header);
            cell.AddElement(text);

            // counter is the zero-based column index. Listed indices get a 1.3 left border so that
            // column separators line up with the matching rows from AddRow.
            if (separatorsPosIdx.Contains(counter))
            {
                cell.BorderWidthLeft = 1.3f;
            }

            cell.PaddingTop = 5 - 7;

            _currentTable.AddCell(cell);

            counter++;
        }
        // Every row built so far (the section row and the column header row) is marked as header,
        // so iTextSharp repeats both rows at the top of each page the table runs onto.
        _currentTable.HeaderRows = _currentTable.Rows.Count;
    }

    /// <summary>
    /// Method for creating table row with specified elements
    /// </summary>
    /// <param name="elements">Values in table cells</param>
    /// <param name="textColor">Color of text on row</param>
    /// <param name="separatorsPosIdx">Position of table separators (first column after separator will have colored vertical line, 
    /// because color of separator cells is different with regular col color</param>
    public void AddRow(IEnumerable<string> elements, BaseColor textColor, int fontStyle, BaseColor bgColor, List<int> separatorsPosIdx)
    {
        if (_currentTable == null)
        {
            throw new System.Exception("Current table is null. Create table first.");
        }

        var index = 0;
        
        // One cell is added per element, left to right. If there are fewer elements than columns,
        // the row stays incomplete, and the cells that come next fill it.
        foreach (var element in elements)
        {
            var font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 9, fontStyle, textColor);
            
            var cell = new PdfPCell(new Phrase(element, font))
            {
                BackgroundColor = bgColor,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                BorderColor = BaseColor.LIGHT_GRAY,
                BorderWidthLeft = 0.3f,
                BorderWidthRight = 0.3f,
                BorderWidthTop = 0.3f,
                BorderWidthBottom = 0.3f
            };


            // Uses the same zero-based separator indices as the header, so the thick vertical
            // lines run straight down the table.
            if (separatorsPosIdx.Contains(index))
            {
                cell.BorderWidthLeft = 1.3f;
            }
            
            _currentTable.AddCell(cell);

            index++;
        }
    }
    
    /// <summary>
    /// Добавить строку с примечаниями под таблицей
    /// </summary>
    /// <param name="notes"></param>
    public void AddNotes(string notes)
    {
        // Builds a one-column table that is left-aligned, takes 40% of the page width and sits 50
        // points below the previous content. It needs _document from CreateDocument.
        var table = new PdfPTable(1)
        {
            WidthPercentage = 40,
            HorizontalAlignment = Element.ALIGN_LEFT,
            SpacingBefore = 50f,
            SpacingAfter = 0
        };

        var headerCell = new PdfPCell();

        var font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, Font.BOLD, BaseColor.WHITE);

        var paragraph = new Paragraph(LocalizationManager.GetLocalizedString("ProfileHistory_Notes"), font)
        {
            Alignment = Element.ALIGN_CENTER
        };

        headerCell.AddElement(paragraph);

        headerCell.HorizontalAlignment = Element.ALIGN_JUSTIFIED;
        headerCell.VerticalAlignment = Element.ALIGN_CENTER;
        headerCell.MinimumHeight = 15f;
        headerCell.Colspan = 1;
        headerCell.BackgroundColor = new BaseColor(0.651f, 0.910f, 0.08f);
        headerCell.BorderColor = BaseColor.GRAY;
        headerCell.PaddingBottom = 5;
        headerCell.PaddingTop = 5 - 6;
        headerCell.PaddingLeft = 15;

        table.AddCell(headerCell);
        // Only the green title cell has been added so far, so it is the only header row and is
        // repeated if the notes box breaks across pages.
        table.HeaderRows = table.Rows.Count;
        
        headerCell = new PdfPCell();

        font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, Font.NORMAL, BaseColor.DARK_GRAY);

        paragraph = new Paragraph(notes, font)
        {
            Alignment = Element.ALIGN_LEFT
        };

        headerCell.AddElement(paragraph);

        headerCell.HorizontalAlignment = Element.ALIGN_LEFT;
        headerCell.VerticalAlignment = Element.ALIGN_TOP;
        // The 70-point minimum height keeps a fixed-size box even when notes is short or empty.
        headerCell.MinimumHeight = 70;
        headerCell.Colspan = 1;
        headerCell.BackgroundColor = BaseColor.WHITE;
        headerCell.BorderColor = BaseColor.GRAY;
        headerCell.PaddingLeft = 15;

        table.AddCell(headerCell);

        _document.Add(table);
    }
    
    /// <summary>
    /// Page-event helper attached in CreateDocument. It draws the logo and activity header on each
    /// page, and it fills a page-number placeholder once the total page count is known.
    /// </summary>
    public class PageTemplate : PdfPageEventHelper
    {
        private readonly Texture2D _headerImage;
        private readonly string _activityType;
        private readonly string _activityDate;
        private readonly string _username;

        /// <summary>
        /// One blank template per finished page, in page order. They are filled with page numbers
        /// in OnCloseDocument.
        /// </summary>
        private List<PdfTemplate> _pageNumsList;

        private int _offsetStartPage;

        public PageTemplate(string activityType, string activityDate, string username, Texture2D headerImage,
            int offsetStartPage = 0)
        {
            _activityType = activityType;
            _activityDate = activityDate;
            _username = username;
            _headerImage = headerImage;
            _offsetStartPage = offsetStartPage;
        }

        public override void OnOpenDocument(PdfWriter writer, Document document)
        {
            // The list is created when the document opens, so pages are counted from that point.
            _pageNumsList = new List<PdfTemplate>();
        }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            var cb = writer.DirectContent;

            // The header image is encoded to PNG again on every page. It is placed near the
            // top-right corner and scaled to fit inside 90 x 36 points.
            var image = Image.GetInstance(_headerImage.EncodeToPNG());
            image.SetAbsolutePosition(document.PageSize.Width - 105, document.PageSize.Height - 40);
            image.ScaleToFit(90, 36);
            
            cb.AddImage(image);

            var regularFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8,
                Font.NORMAL,
                BaseColor.BLACK);

            var boldFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8,
                Font.BOLD,
                BaseColor.BLACK);
            
            // Each of the three header lines has a bold localized label at x = 15 and a value at a
            // locale-specific x offset. The lines sit 10, 20 and 30 points below the top edge.
            var phrase = new Phrase(LocalizationManager.GetLocalizedString("ProfileHistory_Activity"), boldFont);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, phrase, 15,
                document.PageSize.Height - 10, 0);

            phrase = new Phrase(_activityType, regularFont);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, phrase, GetActivityTypeOffset(),
                document.PageSize.Height - 10, 0);

            phrase = new Phrase(LocalizationManager.GetLocalizedString("ProfileHistory_Date2"), boldFont);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, phrase, 15,
                document.PageSize.Height - 20, 0);
            phrase = new Phrase(_activityDate, regularFont);

            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, phrase, GetDateOffset(),
                document.PageSize.Height - 20, 0);

            phrase = new Phrase(LocalizationManager.GetLocalizedString("ProfileHistory_Player"), boldFont);

            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, phrase, 15,
                document.PageSize.Height - 30, 0);

            phrase = new Phrase(_username, regularFont);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, phrase, GetPlayerOffset(),
                document.PageSize.Height - 30, 0);

            // The total page count is unknown while the page is being drawn, so an empty 120 x 30
            // template is placed 60 points below the top now and written into when the document
            // closes.
            var template = cb.CreateTemplate(120, 30);
            var pageNumberImage = Image.GetInstance(template);

            pageNumberImage.SetAbsolutePosition(0, document.PageSize.Height - 60);
            cb.AddImage(pageNumberImage);

            _pageNumsList.Add(template);
        }

        public override void OnCloseDocument(PdfWriter writer, Document document)
        {
            var regularFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8,
                Font.NORMAL,
                BaseColor.DARK_GRAY);

            var boldFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8,
                Font.BOLD,
                BaseColor.DARK_GRAY);
            
            // Each placeholder gets a bold label in the column from 15 to 43 and the formatted
            // "of" text in the column from 43 to 100. With an offset of 2 and 3 pages, the first
            // page shows 3 as its number and 5 as the total.
            for (var i = 0; i < _pageNumsList.Count; i++)
            {
                var ct = new ColumnText(_pageNumsList[i]);

                ct.SetSimpleColumn(new Rectangle(15, 0, 43, 30));
                var phrase = new Phrase(LocalizationManager.GetLocalizedString("ProfileHistory_Page"), boldFont);
                ct.AddElement(phrase);
                ct.Go();

                ct.SetSimpleColumn(new Rectangle(43, 0, 100, 30));
                phrase = new Phrase(string.Format(LocalizationManager.GetLocalizedString("ProfileHistory_Of"), i + 1 + _offsetStartPage, _pageNumsList.Count + _offsetStartPage), regularFont);
                ct.AddElement(phrase);
                ct.Go();
            }
        }
        
        /// <summary>
        /// Returns the x position where the activity value starts, chosen so it follows the
        /// localized label. Locales not listed fall back to the English value.
        /// </summary>
        float GetActivityTypeOffset()
        {
            switch (LocalizationManager.CurrentLocalization)
            {
                case LocalizationManager.Localization.English:
                    return 57;
                
                case LocalizationManager.Localization.Japanese:
                    return 80;
                
                case LocalizationManager.Localization.Korean:
                    return 40;
                
                case LocalizationManager.Localization.SimplifiedChinese:
                    return 40;
                
                default:
                    return 57;
            }
        }

        /// <summary>
        /// X position for the date value. English and any unlisted locale use 43, and the other
        /// three listed locales use 40.
        /// </summary>
        float GetDateOffset()
        {
            switch (LocalizationManager.CurrentLocalization)
            {
                case LocalizationManager.Localization.English:
                    return 43;
                
                case LocalizationManager.Localization.Japanese:
                    return 40;
                
                case LocalizationManager.Localization.Korean:
                    return 40;
                
                case LocalizationManager.Localization.SimplifiedChinese:
                    return 40;
                
                default:
                    return 43;
            }
        }

        /// <summary>
        /// X position for the player value. Japanese needs the widest label offset of 66, and
        /// Simplified Chinese the narrowest of 40.
        /// </summary>
        float GetPlayerOffset()
        {
            switch (LocalizationManager.CurrentLocalization)
            {
                case LocalizationManager.Localization.English:
                    return 53;
                
                case LocalizationManager.Localization.Japanese:
                    return 66;
                
                case LocalizationManager.Localization.Korean:
                    return 53;
                
                case LocalizationManager.Localization.SimplifiedChinese:
                    return 40;
                
                default:
                    return 53;
            }
        }
    }
}
