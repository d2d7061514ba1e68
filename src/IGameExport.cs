/*
 * Document export contract: place images by percentage of the page, swap named text fields for
 * images, fill templates as a coroutine, append other PDFs, and draw graph bars. The final
 * document is then saved to a path, which returns a string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IGameExport
{
    void AddImage(int pageNumber, Texture2D texture, float xInPercent, float yInPercent, float textureWidthInPercent, float textureHeightInPercent, float borderWidth = 3);

    void ReplaceTextFieldByImage(int pageNumber, string[] txtFieldNames, Texture2D[] textures, bool flattering = true);

    IEnumerator AddAndFillTemplate(string templateName, Dictionary<string, string> values, bool flattering = true);

    void AddPdfToList(string pathToPdf);

    void DrawRectangles(IList<GraphBarInfo> rectangles);

    string SaveFinalDocument(string fullPath);
}
