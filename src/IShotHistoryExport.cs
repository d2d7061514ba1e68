/*
 * Shot-history export contract: a coroutine creates a document from activity, date, user and
 * header image. Tables take section and column headers, club headers, colored styled rows with
 * separator indices, and notes. Tables and the document each have their own close call.
 */
using iTextSharp.text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IShotHistoryExport
{
    IEnumerator CreateDocument(string pathToDocument, string activityType, string activityDate, string username, Texture2D headerImage);
    void CloseDocument();
    void CreateTable(List<KeyValuePair<string, int>> sectionHeaderValues, List<KeyValuePair<string, string>> headerValues, List<int> separatorsPosIdx);
    void CloseCurrentTable();
    void AddClubHeader(string clubString, string dispersionString);
    void AddRow(IEnumerable<string> elements, BaseColor textColor, int fontStyle, BaseColor bgColor, List<int> separatorsPosIdx);
    void AddNotes(string notes);
    void SetOffsetStartPage(int offset);
}
