// Stand-in for iTextSharp 5 names that the PDF service calls and the served LGPL port
// (iTextSharp.LGPLv2.Core, the 4.1.6 line) spells otherwise: BaseColor's upper-case colours and
// ColumnText.SetSimpleColumn(Rectangle).
using iTextSharp.text.pdf;

namespace iTextSharp.text
{
    public static class ITextSharp5Names
    {
        extension(BaseColor)
        {
            public static BaseColor WHITE => BaseColor.White;
            public static BaseColor BLACK => BaseColor.Black;
            public static BaseColor GRAY => BaseColor.Gray;
            public static BaseColor DARK_GRAY => BaseColor.DarkGray;
            public static BaseColor LIGHT_GRAY => BaseColor.LightGray;
        }

        public static void SetSimpleColumn(this ColumnText column, Rectangle rect) =>
            column.SetSimpleColumn(rect.Left, rect.Bottom, rect.Right, rect.Top);
    }
}
